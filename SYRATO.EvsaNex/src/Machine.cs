/*
 * Derives a machine fingerprint as a dashed MD5 hex string. The hash input is the UUID of a
 * machine that reports product name Virtual Machine and vendor Microsoft Corporation, or otherwise
 * WMI readings of the CPU, BIOS and baseboard. The result is stored under HKLM in the 32-bit
 * registry view and read back from there, so once an id is stored it stays fixed even if the
 * hardware readings change. Both values are computed once per process through Lazy fields. Every
 * WMI lookup goes through GetFirstOrDefault, which turns missing or unreadable properties into
 * empty strings.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;

namespace SYRATO.EvsaNex_
{
    internal static class Machine
    {
        public static string FingerPrint => _fingerPrint.Value;
        public static string GeneratedFingerPrint => _generatedFingerPrint.Value;

        /// <summary>
        /// A stored value is accepted only if it is exactly 39 characters long, the length
        /// GetHexString produces for a 16-byte MD5 hash; any other value is replaced by the
        /// generated fingerprint. Any exception, such as missing write rights for CreateSubKey
        /// under HKLM, returns the generated value without storing it.
        /// </summary>
        private static readonly Lazy<string> _fingerPrint = new Lazy<string>(() =>
        {
            try
            {
                // We need a 32-bit store, so modules can read in both 32-bit and 64-bit modules..
                var registryView = RegistryView.Registry32;
                const string root = @"Software\SYRATO\SELLEZO_Server";
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                using (var key = baseKey.CreateSubKey(root))
                {
                    const string property = @"Sellezo_Id";
                    if (key?.GetValue(property) is string def && !string.IsNullOrWhiteSpace(def) && def.Length == 39)
                        return def;

                    key?.SetValue(property, GeneratedFingerPrint, RegistryValueKind.String);
                    return GeneratedFingerPrint;
                }
            }
            catch { return GeneratedFingerPrint; }
        });

        /// <summary>
        /// This lambda can read _generatedFingerPrint despite the field order, because a Lazy
        /// lambda runs only on the first Value access, which comes after static initialization.
        /// </summary>
        private static readonly Lazy<string> _generatedFingerPrint = new Lazy<string>(() => IsVirtualMachine(out var uniqueIdentifier) ? GetHash(uniqueIdentifier) : GetHash($"CPU >> {GetCpuId()}\n" +
                                   $"BIOS >> {GetBiosId()}\n" +
                                   $"BASE >> {GetMainboardId()}")); // works without special or admin rights

        // CPU-ID: Very stable and always readable.                               
        // Bios-ID: Very stable and readable (sometimes not).                    
        // Baseboard-ID: Readable but terrible stability (changes after each 
        //   bios update & some time randomly).

        #region Find and analyze VM OR HOST       
        // Check if application is running in a virtual machine?
        private static bool IsVirtualMachine(out string uniqueIdentifier)
        {
            using (var collection = GetManagementObjectCollection("Win32_ComputerSystemProduct"))
            {
                // uniqueIdentifier is set on every call, but the caller uses it only when the
                // method returns true.
                uniqueIdentifier = GetFirstOrDefault(collection, "UUID");
                var vendor = GetFirstOrDefault(collection, "Vendor");
                return GetFirstOrDefault(collection, "Name") == "Virtual Machine" && vendor == "Microsoft Corporation";
            }
        }
        #endregion

        private static string GetHash(string s)
        {
            var provider = new MD5CryptoServiceProvider();
            // ASCII encoding turns each non-ASCII character into '?', so such input hashes the
            // same as the same text holding question marks.
            var buffer = (new ASCIIEncoding()).GetBytes(s);
            return GetHexString(provider.ComputeHash(buffer));
        }

        private static string GetHexString(byte[] bt)
        {
            var s = string.Empty;
            for (var i = 0; i < bt.Length; i++)
            {
                var b = bt[i];
                // n is the low nibble and n1 the high one. Each becomes 0-9 or uppercase A-F, high
                // nibble first, so byte 0xAB yields "AB".
                var n = b & 15;
                var n1 = (b >> 4) & 15;
                if (n1 > 9)

                    s += ((char)(n1 - 10 + 65)).ToString();
                else
                    s += n1.ToString();

                if (n > 9)
                    s += ((char)(n - 10 + 65)).ToString();
                else
                    s += n.ToString();

                // A dash follows every second byte except the last, so 16 bytes give 32 digits and
                // 7 dashes, 39 characters in all.
                if ((i + 1) != bt.Length && (i + 1) % 2 == 0) s += "-";
            }
            return s;
        }

        #region Managementobject/Win32
        private static ManagementObjectCollection GetManagementObjectCollection(string wmiClass)
        {
            var managementClass = new ManagementClass(wmiClass);
            return managementClass.GetInstances();
        }

        private static string GetFirstOrDefault(ManagementObjectCollection instances, string wmiProperty)
        {
            var result = "";

            foreach (var o in instances)
            {
                // The first instance whose property reads without throwing ends the search, even
                // if its value is empty. A null property throws on ToString; the error is
                // swallowed and the next instance is tried. If no value can be read, the result is
                // "".
                if (result != "") continue;

                try
                {
                    result = o[wmiProperty].ToString();
                    break;
                }
                catch { // ignored
                }
            }
            return result;
        }
        #endregion
        #region Generate Win32 ID
        private static string GetCpuId()
        {
            using (var collection = GetManagementObjectCollection("Win32_Processor"))
            {
                var cpuId = GetFirstOrDefault(collection, "UniqueId");

                // Tries UniqueId, then ProcessorId. If both are empty, it uses Name, or
                // Manufacturer when Name is empty, followed by MaxClockSpeed.
                if (cpuId != "")
                    return cpuId;

                cpuId = GetFirstOrDefault(collection, "ProcessorId");

                if (cpuId != "")
                    return cpuId;

                cpuId = GetFirstOrDefault(collection, "Name");

                if (cpuId == "")
                    cpuId = GetFirstOrDefault(collection, "Manufacturer");

                cpuId += GetFirstOrDefault(collection, "MaxClockSpeed");

                return cpuId;
            }
        }

        private static string GetBiosId()
        {
            using (var collection = GetManagementObjectCollection("Win32_BIOS"))
            {
                // Six BIOS properties are joined without separators, so a missing one simply adds
                // nothing.
                return GetFirstOrDefault(collection, "Manufacturer")
                       + GetFirstOrDefault(collection, "SMBIOSBIOSVersion")
                       + GetFirstOrDefault(collection, "IdentificationCode")
                       + GetFirstOrDefault(collection, "SerialNumber")
                       + GetFirstOrDefault(collection, "ReleaseDate")
                       + GetFirstOrDefault(collection, "Version");
            }
        }

        private static string GetMainboardId()
        {
            using (var collection = GetManagementObjectCollection("Win32_BaseBoard"))
            {
                // The baseboard fields are joined the same way, so a change in any of them, such
                // as the serial number, changes the generated hash.
                return GetFirstOrDefault(collection, "Model")
                       + GetFirstOrDefault(collection, "Manufacturer")
                       + GetFirstOrDefault(collection, "Name")
                       + GetFirstOrDefault(collection, "SerialNumber");
            }
        }
        #endregion
    }
}
