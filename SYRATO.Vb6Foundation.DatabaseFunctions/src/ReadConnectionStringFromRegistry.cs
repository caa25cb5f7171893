using System;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    /// <summary>
    ///     A method to get the connection string from the windows registry for a special application id from the database (used in legacy applications).
    /// </summary>
    public static class ReadConnectionStringFromRegistry
    {
        public static string GetConnectionStringFromApplicationId(int applicationId)
        {
            // The per-user value wins; the machine-wide default is read only when the user key or
            // value does not exist.
            string connectionString = GetRegistryKeyValueCurrentUser(@"Software\SYRATO\SYRATO DBConnect\App" + applicationId.ToString());

            if (connectionString == null)
            {
                connectionString = GetRegistryKeyValueLocalMachine(GetKeyNameForLocalMachine(applicationId));
            }

            // An empty or missing setting returns null without being decoded.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return null;
            }

            connectionString = Intern_Decrypt(connectionString);

            return AdoConnectionStringFunctions.ConvertToAdoConnectionString((connectionString));
        }

        /// <summary>
        ///     Gets the name of the key for a special application depending on the operating system. The returned
        ///     keyname does not contain a starting and closing backslash.
        /// </summary>
        /// <param name="applicationId">The application to get the key for</param>
        /// <returns>The key name</returns>
        private static string GetKeyNameForLocalMachine(int applicationId)
        {
            string keyName;

            // On a 64-bit system the key is looked up under the 32-bit registry view path.
            if (Environment.Is64BitOperatingSystem)
            {
                keyName = @"SOFTWARE\Wow6432Node\SYRATO\Defaults\SYRATO DBConnect\App" + applicationId.ToString();
            }
            else
            {
                keyName = @"SOFTWARE\SYRATO\Defaults\SYRATO DBConnect\App" + applicationId.ToString();
            }

            return keyName;
        }

        /// <summary>
        /// Gets a value from a registry key in the subtree of 'local machine'
        /// </summary>
        /// <param name="keyName">The key to get the value from.</param>
        /// <returns>The connection string or null</returns>
        private static string GetRegistryKeyValueLocalMachine(string keyName)
        {
            if (string.IsNullOrWhiteSpace(keyName))
            {
                return null;
            }

            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);
                // A value of another type than string makes the cast throw, which is caught below
                // and gives null.
                return key == null ? null : (string)key.GetValue("ConnectStringADO");
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a value from a registry key in the subtree of 'current user'
        /// </summary>
        /// <param name="keyName">The key to get the value from.</param>
        /// <returns>The connection string or null</returns>
        private static string GetRegistryKeyValueCurrentUser(string keyName)
        {
            if (string.IsNullOrWhiteSpace(keyName))
            {
                return null;
            }

            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName);
                return key == null ? null : (string)key.GetValue("ConnectStringADO");
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Intern_Decrypt(string strText)
        {
            string Temp = string.Empty;
            int iWert = 0;
            var sb = new StringBuilder();
            try
            {
                // Only text with this marker prefix is decoded; anything else is returned
                // unchanged.
                if (strText.StartsWith(">!§$%&SYRATO<"))
                {
                    strText = strText.Substring(">!§$%&SYRATO<".Length);
                    if (strText == "")
                    { Temp = ""; }
                    else
                    {
                        iWert = 0;
                        // Reads two characters per output character and subtracts the pair's
                        // position, one-based, from the decoded value.
                        for (int loopTo = strText.Length, j = 1; j <= loopTo; j += 2)
                        {
                            iWert = Intern_SYRATONumber2Decimal(strText.Substring(j - 1, Math.Min(2, strText.Length - (j - 1))));
                            iWert -= (j + 1) / 2;
                            sb.Append(Strings.ChrW(iWert).ToString());
                        }

                        Temp = sb.ToString();
                    }
                }
                else
                {
                    Temp = strText;
                }
            }
            catch
            {
            }

            return Temp;
        }

        /// <summary>
        ///     Converts a SYRATO-Nummer into an numeric
        /// </summary>
        /// <param name="syratoNumber">The SYRATO number.</param>
        /// <returns>The converted number as numeric</returns>
        private static int Intern_SYRATONumber2Decimal(string syratoNumber)
        {
            int returnValue = 0;
            try
            {
                var syratoChar = string.Empty;
                int syratoBase = 0;
                int SyratoWert = 0;
                double Wert2 = 0d;
                var syratoNummer = string.Empty;
                int Potenz = 0;
                syratoChar = "ACDEFGHKL123456789PRSTUWXYZ";
                syratoBase = syratoChar.Length;
                SyratoWert = 0;
                syratoNummer = syratoNumber.ToUpper();
                Potenz = syratoNummer.Length - 1;
                while (syratoNummer.Length > 0)
                {
                    // The characters 0, - and V add nothing, but they still count as a digit
                    // position.
                    if (!syratoNummer.StartsWith("0") & !syratoNummer.StartsWith("-") & !syratoNummer.StartsWith("V"))
                    {
                        Wert2 = (int)Math.Pow((double)syratoBase, (double)Potenz);
                        // Digit values start at 1, and a character outside the alphabet gives
                        // IndexOf -1 plus 1, so it also adds 0.
                        Wert2 = Wert2 * (syratoChar.IndexOf(syratoNummer.Substring(0, Math.Min(1, syratoNummer.Length)), StringComparison.CurrentCultureIgnoreCase) + 1d);
                        SyratoWert = Convert.ToInt32(SyratoWert + Wert2);
                    }

                    syratoNummer = syratoNummer.Substring(Math.Max(1, 0));
                    Potenz = Potenz - 1;
                }

                returnValue = SyratoWert;
            }
            catch
            {
            }

            return returnValue;
        }
    }
}
