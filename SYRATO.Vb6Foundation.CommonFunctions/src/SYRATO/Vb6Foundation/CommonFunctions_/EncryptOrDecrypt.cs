/*
 * EncryptOrDecryptXor checks its input and passes it to DecryptEncryptVb6.EncryptXorToVb6. Decrypt
 * handles a separate format: text marked by a leading '>' is read in two-character groups.
 * Intern_SYRATONumber2Decimal reads each group as a base-27 number, and a position offset is
 * subtracted to give one character. Failures in either step are swallowed, yielding an empty
 * string or 0.
 */
using System;
using System.Text;
using Microsoft.VisualBasic;

namespace SYRATO.Vb6Foundation.CommonFunctions_
{
    public class EncryptOrDecrypt
    {
        public static string EncryptOrDecryptXor(string data)
        {
            if(data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Whitespace-only text is rejected here, whereas DecryptEncryptVb6 returns an empty
            // string for it.
            if(string.IsNullOrWhiteSpace(data))
            {
                throw new ArgumentException("Es wurde kein String zum ver- bzw. entschlüsseln angegeben", nameof(data));
            }

            return new CommonSharedCode.CommonClasses.DecryptEncryptVb6().EncryptXorToVb6(data);
        }

        public static string Decrypt(string strText)
        {
            var returnVal = string.Empty;

            var i = 0;
            var sb = new StringBuilder();

            try
            {
                // Text without the '>' marker is returned as is; a null strText throws inside the
                // try and ends as an empty string.
                if(strText.StartsWith(">"))
                {
                    strText = strText.Substring(1);
                    if(strText == "")
                    {
                        returnVal = "";
                    }
                    else
                    {
                        i = 0;
                        for(var n = 1; n <= strText.Length; n += 2)
                        {
                            i = Intern_SYRATONumber2Decimal(strText.Substring(n - 1, Math.Min(2, strText.Length - (n - 1))));
                            // The k-th pair (n = 2k - 1) is reduced by k: "C3" as the first pair
                            // gives 2 * 27 + 12 = 66, minus 1 is 65, the character 'A'. An odd
                            // length leaves a final one-character group.
                            i -= (n + 1) / 2;
                            sb.Append(Strings.ChrW(i).ToString());
                        }

                        returnVal = sb.ToString();
                    }
                }
                else
                {
                    returnVal = strText;
                }
            }
            catch
            {
            }

            return returnVal;
        }

        private static int Intern_SYRATONumber2Decimal(string syratoNumber)
        {
            var returnValue = 0;

            try
            {
                // T holds the digits; a character's value is its index plus one, so the base is
                // T.Length, 27, and characters not in T count as 0.
                const string T = "ACDEFGHKL123456789PRSTUWXYZ";

                var base_Renamed = 0;
                base_Renamed = 1 + T.Length - 1;
                var num = 0;
                var syratoString = syratoNumber.ToUpper();
                var exp = syratoString.Length - 1;
                while(syratoString.Length > 0)
                {
                    // '0', '-' and 'V' add nothing but still use up a digit position, because exp
                    // drops on every pass.
                    if(!syratoString.StartsWith("0") && !syratoString.StartsWith("-") && !syratoString.StartsWith("V"))
                    {
                        double dbl = (int)Math.Pow(base_Renamed, exp);
                        dbl *= T.IndexOf(syratoString.Substring(0, Math.Min(1, syratoString.Length)), StringComparison.CurrentCultureIgnoreCase) + 1;
                        num = Convert.ToInt32(num + dbl);
                    }

                    syratoString = syratoString.Substring(Math.Max(1, 0));
                    exp--;
                }

                returnValue = num;
            }
            catch
            {
                // Wird ignoriert
            }

            return returnValue;
        }
    }
}
