// Stand-in for System.Management (WMI), written from the SELLEZO ClientService's queries and the ServerService's
// machine id (SYRATO.EvsaNex, Machine.cs), answered from this machine:
//   SELECT Name, NumberOfCores, NumberOfLogicalProcessors FROM Win32_Processor   <- lscpu (Model name, cores)
//   SELECT EndingAddress FROM Win32_MemoryArray                                  <- /proc/meminfo (MemTotal, in KB, as WMI)
//   SELECT Caption, Version FROM Win32_OperatingSystem                           <- /etc/os-release, kernel release
//   SELECT Name, Version, Vendor FROM Win32_Product WHERE Vendor ="…" OR …       <- dpkg's package list (Maintainer as Vendor)
//   new ManagementClass("Win32_ComputerSystemProduct" | "Win32_Processor" | "Win32_BIOS" | "Win32_BaseBoard").GetInstances()
//     <- /sys/class/dmi/id (SMBIOS), lscpu and the CPU's identification register; a value that can't be read here
//        (no SMBIOS, or a file only root may read) is null, as WMI gives it.
// Namespace root\cimv2 only; root\SecurityCenter2 does not exist here (as on a Windows server), so Connect throws.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Connect()
        {
            if (!Regex.IsMatch(Path ?? string.Empty, @"root\\cimv2$", RegexOptions.IgnoreCase))
            {
                throw new ManagementException("Ungültiger Namespace: " + Path);
            }
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            _properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        public object this[string propertyName] => GetPropertyValue(propertyName);

        public object GetPropertyValue(string propertyName) =>
            _properties.TryGetValue(propertyName, out var value) ? value : throw new ManagementException("Nicht gefunden: " + propertyName);
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties) : base(properties)
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            _objects = objects.ToList();
        }

        public int Count => _objects.Count;

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(_objects.GetEnumerator());

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator _enumerator;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator enumerator)
            {
                _enumerator = enumerator;
            }

            public ManagementBaseObject Current => _enumerator.Current;
            object IEnumerator.Current => Current;
            public bool MoveNext() => _enumerator.MoveNext();
            public void Reset() => throw new NotSupportedException();
            public void Dispose() => _enumerator.Dispose();
        }
    }

    public class ManagementClass
    {
        private readonly string _className;

        public ManagementClass(string path)
        {
            _className = path;
        }

        public ManagementObjectCollection GetInstances() =>
            new ManagementObjectCollection(ManagementObjectSearcher.Instances(_className).Select(x => new ManagementObject(x)));
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope _scope;
        private readonly ObjectQuery _query;

        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(@"\\.\root\cimv2"), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _scope = scope;
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            _scope.Connect();
            var match = Regex.Match(_query.QueryString, @"^\s*SELECT\s+.+?\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new ManagementException("Ungültige Abfrage: " + _query.QueryString);
            }

            var instances = Instances(match.Groups[1].Value);

            // WHERE: comparisons Property = "value" joined by OR (each OR part may join comparisons by AND).
            var where = match.Groups[2].Value;
            if (where.Length > 0)
            {
                var alternatives = Regex.Split(where, @"\s+OR\s+", RegexOptions.IgnoreCase)
                    .Select(x => Regex.Split(x, @"\s+AND\s+", RegexOptions.IgnoreCase)
                        .Select(c => Regex.Match(c, @"^\s*(\w+)\s*=\s*[""']([^""']*)[""']\s*$"))
                        .ToList())
                    .ToList();
                if (alternatives.SelectMany(x => x).Any(x => !x.Success))
                {
                    throw new ManagementException("Ungültige Abfrage: " + _query.QueryString);
                }

                instances = instances.Where(i => alternatives.Any(all => all.All(c =>
                    string.Equals(Convert.ToString(new ManagementBaseObject(i)[c.Groups[1].Value]), c.Groups[2].Value, StringComparison.OrdinalIgnoreCase))));
            }

            return new ManagementObjectCollection(instances.Select(x => new ManagementObject(x)));
        }

        internal static IEnumerable<Dictionary<string, object>> Instances(string className) => className.ToLowerInvariant() switch
        {
            "win32_processor" => Processors(),
            "win32_memoryarray" => MemoryArrays(),
            "win32_operatingsystem" => OperatingSystems(),
            "win32_product" => Products(),
            "win32_computersystemproduct" => ComputerSystemProducts(),
            "win32_bios" => Bioses(),
            "win32_baseboard" => BaseBoards(),
            _ => throw new ManagementException("Ungültige Klasse: " + className)
        };

        private static IEnumerable<Dictionary<string, object>> Processors()
        {
            var lscpu = Run("lscpu").Split('\n').Select(x => x.Split(new[] { ':' }, 2)).Where(x => x.Length == 2)
                .GroupBy(x => x[0].Trim()).ToDictionary(x => x.Key, x => x.First()[1].Trim());
            string Value(params string[] keys) => keys.Select(k => lscpu.TryGetValue(k, out var v) ? v : null).FirstOrDefault(v => v != null && v != "-");
            var cores = Value("Core(s) per socket", "Core(s) per cluster") ?? Environment.ProcessorCount.ToString();
            yield return new Dictionary<string, object>
            {
                ["Name"] = Value("Model name") ?? "Unknown",
                ["NumberOfCores"] = uint.Parse(cores),
                ["NumberOfLogicalProcessors"] = (uint)Environment.ProcessorCount,
                ["Manufacturer"] = Value("Vendor ID"),
                ["MaxClockSpeed"] = Value("CPU max MHz") is string mhz ? (uint?)decimal.Parse(mhz, CultureInfo.InvariantCulture) : null,
                // CPUID (x86) is not readable without root; ARM's identification register (MIDR) is.
                ["ProcessorId"] = Read("/sys/devices/system/cpu/cpu0/regs/identification/midr_el1")?.Replace("0x", "").ToUpperInvariant(),
                ["UniqueId"] = null
            };
        }

        private static IEnumerable<Dictionary<string, object>> ComputerSystemProducts()
        {
            yield return new Dictionary<string, object>
            {
                ["UUID"] = Read("/sys/class/dmi/id/product_uuid")?.ToUpperInvariant(),
                ["Name"] = Read("/sys/class/dmi/id/product_name"),
                ["Vendor"] = Read("/sys/class/dmi/id/sys_vendor")
            };
        }

        private static IEnumerable<Dictionary<string, object>> Bioses()
        {
            // WMI gives the release date as a CIM date; SMBIOS as MM/DD/YYYY. Version and IdentificationCode come from
            // the ACPI tables and the vendor, which are not read here.
            var date = DateTime.TryParseExact(Read("/sys/class/dmi/id/bios_date"), "MM/dd/yyyy", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var released) ? released.ToString("yyyyMMdd") + "000000.000000+000" : null;
            yield return new Dictionary<string, object>
            {
                ["Manufacturer"] = Read("/sys/class/dmi/id/bios_vendor"),
                ["SMBIOSBIOSVersion"] = Read("/sys/class/dmi/id/bios_version"),
                ["IdentificationCode"] = null,
                ["SerialNumber"] = Read("/sys/class/dmi/id/product_serial"),
                ["ReleaseDate"] = date,
                ["Version"] = null
            };
        }

        private static IEnumerable<Dictionary<string, object>> BaseBoards()
        {
            yield return new Dictionary<string, object>
            {
                ["Model"] = null,
                ["Manufacturer"] = Read("/sys/class/dmi/id/board_vendor"),
                ["Name"] = "Base Board", // WMI's caption of every board; the board's own name is Product
                ["Product"] = Read("/sys/class/dmi/id/board_name"),
                ["SerialNumber"] = Read("/sys/class/dmi/id/board_serial")
            };
        }

        private static string Read(string file)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        private static IEnumerable<Dictionary<string, object>> MemoryArrays()
        {
            var kilobytes = ulong.Parse(Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemTotal:\s+(\d+)").Groups[1].Value);
            yield return new Dictionary<string, object> { ["StartingAddress"] = 0UL, ["EndingAddress"] = kilobytes - 1 };
        }

        private static IEnumerable<Dictionary<string, object>> OperatingSystems()
        {
            var caption = Regex.Match(File.ReadAllText("/etc/os-release"), @"^PRETTY_NAME=""?([^""\n]*)", RegexOptions.Multiline).Groups[1].Value;
            yield return new Dictionary<string, object> { ["Caption"] = caption, ["Version"] = File.ReadAllText("/proc/sys/kernel/osrelease").Trim() };
        }

        private static IEnumerable<Dictionary<string, object>> Products()
        {
            return Run("dpkg-query", "-W -f=${Package}\\t${Version}\\t${Maintainer}\\n").Split('\n')
                .Select(x => x.Split('\t')).Where(x => x.Length == 3)
                .Select(x => new Dictionary<string, object> { ["Name"] = x[0], ["Version"] = x[1], ["Vendor"] = x[2] });
        }

        private static string Run(string file, string arguments = "")
        {
            var startInfo = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            startInfo.EnvironmentVariables["LC_ALL"] = "C";
            using var process = Process.Start(startInfo);
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        public void Dispose()
        {
        }
    }
}
