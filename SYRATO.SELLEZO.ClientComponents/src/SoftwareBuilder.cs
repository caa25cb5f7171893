/*
 * Collects installed-software entries from the Windows Uninstall registry keys and can add entries
 * from a WMI product query. GetSoftware and GetSyratoSoftware both start from GetViaRegistry,
 * which reads four hive/view combinations through ReadRegistry and GetRegistryEntries and then
 * reduces them to one entry per name. When ServiceAddresses reports the WMI setting as enabled,
 * AddSoftwareFromWmi merges items from GetViaWmi and collapses the listed product family to one
 * entry per name. Failures are logged as warnings, and the public methods then return an empty
 * list instead of throwing.
 */
using SYRATO.CommonExtensions;
using SYRATO.SELLEZO.ClientComponents_.Helper;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.SharedComponents_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Common.Logging;
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace SYRATO.SELLEZO.ClientComponents_
{
    /// <summary>
    /// Keeps no state except the logger, so calls need no particular order.
    /// </summary>
    public class SoftwareBuilder : ISoftwareBuilder
    {
        private readonly ILog _log = LogManager.GetLogger<SoftwareBuilder>();

        /// <summary>
        /// Returns the merged list. Any exception from the registry or WMI stage gives an empty
        /// list with capacity 0 rather than partial results.
        /// </summary>
        public List<SoftwareDtoWithInstallPath> GetSoftware()
        {
            try
            {
                var software = GetViaRegistry();

                if (ServiceAddresses.IsWmiSettingEnabled())
                {
                    software = AddSoftwareFromWmi(software);
                }

                return software;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("{0} konnte nicht erfolgreich Ausgeführt werden.", nameof(GetSoftware)), ex);
                return new List<SoftwareDtoWithInstallPath>(0);
            }
        }

        private List<SoftwareDtoWithInstallPath> AddSoftwareFromWmi(List<SoftwareDtoWithInstallPath> software)
        {
            try
            {
                var softwareNames = new List<string>
                {
                    "Vehicle Inhouse System",
                    "AutocalcPro",
                    "CARAT ELEKATplus",
                    "Eurotax AW-Plus",
                    "Eurotax EWM",
                    "Eurotax EWM + AW-Plus",
                    "Vehicle Calculation System",
                    "Vehicle Trading System",
                    "VxS Austria",
                    "VxS Germany",
                    "Vehicle Easy System"
                };

                // The query limits results to two vendors. The mapped items carry no install date
                // or install location.
                foreach (var wmiItem in GetViaWmi(@"SELECT Name, Version, Vendor FROM Win32_Product WHERE Vendor =""SYRATO EDV Ing. Büro GmbH"" OR Vendor =""DF Deutsche Fiskal GmbH"""))
                {
                    // A WMI item is added only when no present entry matches it on all three of
                    // Name, Version and Publisher.
                    if (!software.Any(x =>
                        x.Name == wmiItem.Name &&
                        x.Version == wmiItem.Version &&
                        x.Publisher == wmiItem.Publisher))
                    {
                        // This looks at the list as it grows in this loop. If no family name is
                        // present yet, the first family item from WMI is added and later ones are
                        // skipped. For example, with WMI returning AutocalcPro and then VxS
                        // Germany, only AutocalcPro is added.
                        if (softwareNames.Contains(wmiItem.Name) && software.Any(x => softwareNames.Contains(x.Name)))
                            continue;

                        software.Add(wmiItem);
                    }
                }

                // Splits the list into family members and everything else, so that the family part
                // can be reduced on its own.
                var toBeFixed = software
                    .Where(s => softwareNames.Contains(s.Name))
                    .ToList();
                var remainder = software.Except(toBeFixed).ToList();

                // Keeps the first entry seen for each family name, which drops family entries that
                // differ only in version or publisher.
                toBeFixed = toBeFixed
                    .GroupBy(s => s.Name)
                    .Select(g => g.First())
                    .ToList();

                // Family entries come first in the result, followed by the remainder.
                software = toBeFixed
                    .Concat(remainder)
                    .ToList();
            }
            catch (Exception ex)
            {
                // On failure the variable still holds the list that was passed in, including any
                // items already added to it in the loop, so the caller gets that list back.
                _log.Warn(m => m("{0} konnte nicht erfolgreich Ausgeführt werden.", nameof(AddSoftwareFromWmi)), ex);
            }

            return software;
        }

        /// <summary>
        /// Convert.ToString turns a missing WMI property into an empty string, so none of the three
        /// fields is null.
        /// </summary>
        private List<SoftwareDtoWithInstallPath> GetViaWmi(string query)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                return searcher.Get()
                    .OfType<ManagementObject>()
                    .Select(managementObject => new SoftwareDtoWithInstallPath
                    {
                        Name = Convert.ToString(managementObject["Name"]),
                        Version = Convert.ToString(managementObject["Version"]),
                        Publisher = Convert.ToString(managementObject["Vendor"])
                    })
                    .ToList();
            }
        }

        public List<SoftwareDtoWithInstallPath> GetSyratoSoftware()
        {
            try
            {
                // Filters the registry entries by publisher before the WMI merge. The WMI query
                // applies the same two vendors.
                var software = GetViaRegistry().Where(x => x.Publisher == "SYRATO EDV Ing. Büro GmbH" || x.Publisher == "DF Deutsche Fiskal GmbH").ToList();

                if (ServiceAddresses.IsWmiSettingEnabled())
                {
                    software = AddSoftwareFromWmi(software);
                }

                return software;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("{0} konnte nicht erfolgreich Ausgeführt werden.", nameof(GetSyratoSoftware)), ex);
                return new List<SoftwareDtoWithInstallPath>(0);
            }
        }

        private List<SoftwareDtoWithInstallPath> GetViaRegistry()
        {
            // Both the 64-bit and 32-bit views are read for each hive, because the two views can
            // list different Uninstall keys.
            var currentUserSoftware = ReadRegistry(RegistryHive.CurrentUser, RegistryView.Registry64);
            var currentUserSoftware32 = ReadRegistry(RegistryHive.CurrentUser, RegistryView.Registry32);
            var localMachineSoftware = ReadRegistry(RegistryHive.LocalMachine, RegistryView.Registry64);
            var localMachineSoftware32 = ReadRegistry(RegistryHive.LocalMachine, RegistryView.Registry32);

            // Union drops items that are equal under the type's default equality, keeping the
            // first occurrence in this order.
            var software = currentUserSoftware
                .Union(currentUserSoftware32)
                .Union(localMachineSoftware32)
                .Union(localMachineSoftware)
                .ToList();

            var entries = new List<SoftwareDtoWithInstallPath>();
            var toBeFixed = new HashSet<SoftwareDtoWithInstallPath>();

            foreach (var entry in software)
            {
                // Entries that have a parsed install date pass through unchanged.
                if (entry.InstallationDate != null)
                {
                    entries.Add(entry);
                    continue;
                }

                // Among undated entries, only the first for each Name and Version pair is kept.
                if (toBeFixed.Any(y => y.Name == entry.Name && y.Version == entry.Version))
                    continue;

                toBeFixed.Add(entry);
            }

            entries.AddRange(toBeFixed);

            // MaxBy returns every entry that shares the highest InstallationDate, and First picks
            // one of them. A null date compares lower than any value, so a dated entry wins over
            // an undated one with the same name.
            var softwareDtos = entries
                .GroupBy(entry => entry.Name)
                .Select(entry => entry.MaxBy(x => x.InstallationDate).First())
                .ToList();

            // The reduced list is passed through TurncateSoftwareEntries with the value 50 before
            // it is returned.
            return softwareDtos.TurncateSoftwareEntries(50);
        }

        /// <summary>
        /// The base key and the Uninstall key are disposed when this method returns, after
        /// GetRegistryEntries has finished reading them.
        /// </summary>
        private IReadOnlyList<SoftwareDtoWithInstallPath> ReadRegistry(RegistryHive registryHive, RegistryView registryView)
        {
            using var hklm = RegistryKey.OpenBaseKey(registryHive, registryView);
            using var currentUserKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            return GetRegistryEntries(currentUserKey);
        }

        /// <summary>
        /// Turns each Uninstall subkey into a DTO. Subkeys that share a non-empty uninstall GUID
        /// are collapsed into one entry. Some system-component entries from the listed publishers
        /// are passed to LeftExcludingJoin.
        /// </summary>
        private IReadOnlyList<SoftwareDtoWithInstallPath> GetRegistryEntries(RegistryKey currentUserKey)
        {
            // OpenSubKey returns null when the Uninstall key does not exist in that hive or view,
            // and that case yields an empty list.
            if (currentUserKey == null)
            {
                return new List<SoftwareDtoWithInstallPath>();
            }

            // Subkeys that throw on open are recorded as null and grouped under the key true, so
            // their names can be logged separately.
            var registryKeyGroups = currentUserKey
                .GetSubKeyNames()
                .Select(x =>
                {
                    RegistryKey subKey;
                    try
                    {
                        subKey = currentUserKey.OpenSubKey(x);
                    }
                    catch (Exception exception)
                    {
                        _log.Trace(m => m("Fehler Zugriff auf Registry Entries"), exception);
                        subKey = null;
                    }

                    return new { subKey, name = x };
                }
                )
                .GroupBy(x => x.subKey == null)
                .ToList();

            var subKeys = registryKeyGroups
                .Where(x => !x.Key)
                .SelectMany(x => x)
                .Select(x => x.subKey)
                .ToList();

            try
            {
                foreach (var faultySubKeyName in registryKeyGroups
                    .Where(x => x.Key)
                    .SelectMany(x => x)
                    .Select(x => x.name)
                    .ToList())
                {
                    _log.Trace(x => x("Auf den Registry Eintrag konnte nicht zugegriffen werden: {0}", faultySubKeyName));
                }
            }
            catch (Exception exception)
            {
                _log.Trace(x => x("Fehler beim Loggen der kaputten Registry Entries"), exception);
                // A failure while logging is rethrown, so it aborts the whole registry read.
                throw;
            }

            // Subkeys without a DisplayName value are skipped, so every later entry has a display
            // name.
            var registryEntries = subKeys
                .Where(x =>
                {
                    return x?.GetValue("DisplayName") != null;
                })
            .Select((subKey =>
            {
                string uninstallString = subKey.GetValue("UninstallString") as string ?? string.Empty;

                var displayName = subKey.GetValue("DisplayName") as string ?? string.Empty;
                // Each Fiskal Cloud Connector entry gets the braces text from its key name
                // appended. Without it, the later grouping by name would merge several
                // installations into one.
                if (displayName.Equals("Fiskal Cloud Connector"))
                {
                    // The greedy pattern matches from the first opening brace to the last closing
                    // brace. If there is no brace, the match is empty and the name ends with a
                    // trailing space.
                    var fcUninstallGuid = Regex.Match(subKey.Name, "{.*}").Value;
                    displayName = $"Fiskal Cloud Connector {fcUninstallGuid}";
                }

                return new
                {
                    keyName = subKey.Name,
                    DisplayName = displayName,
                    Version = subKey.GetValue("DisplayVersion") as string ?? string.Empty,
                    Publisher = subKey.GetValue("Publisher") as string ?? string.Empty,
                    UninstallString = uninstallString,
                    UninstallGuid = StringHelper.GetGuidAsString(uninstallString),
                    InstallDate = subKey.GetValue("InstallDate") as string ?? string.Empty,
                    SystemComponent = subKey.GetValue("SystemComponent") as int?,
                    InstallLocation = subKey.GetValue("InstallLocation") as string ?? string.Empty
                };
            })).ToList();

            // Only groups with a non-empty GUID and more than one entry count as duplicates.
            // Entries with an empty GUID are handled by entriesWithoutGuid.
            var duplicateGuidEntries = registryEntries
                .GroupBy(entry => entry.UninstallGuid)
                .Select(entry => new { uninstallGuid = entry.Key, registryEntry = entry.ToList() })
                .Where(x => x.registryEntry.Count() > 1 && x.uninstallGuid != Guid.Empty)
                .ToList();

            var singleEntries = registryEntries
                .GroupBy(entry => entry.UninstallGuid)
                .Select(entry => new { uninstallGuid = entry.Key, registryEntry = entry.ToList() })
                .Where(x => x.registryEntry.Count() == 1)
                .Select(y => y.registryEntry.First())
                .ToList();

            var entriesWithoutGuid = registryEntries
                .GroupBy(entry => entry.UninstallGuid)
                .Select(entry => new { uninstallGuid = entry.Key, registryEntry = entry.ToList() })
                .FirstOrDefault(x => x.uninstallGuid == Guid.Empty);

            // Requires a SystemComponent DWORD equal to 1 from one of three publishers. A value of
            // any other registry type reads as null through the as int? cast.
            var systemComponents = registryEntries
                .Where(x => (x.Publisher == "SYRATO EDV Ing. Büro GmbH" || x.Publisher == "EurotaxGlass's Österreich GmbH" || x.Publisher == "GCS Garage + Carrosserie System GmbH") && x.SystemComponent == 1)
                .Select(x => new SoftwareDtoWithInstallPath
                {
                    Version = x.Version,
                    Name = x.DisplayName,
                    Publisher = x.Publisher,
                    InstallationDate = GetDateValue(x.InstallDate),
                    InstallLocation = x.InstallLocation
                })
                .ToList();

            var softwareDtos = singleEntries
                ?.Select(x => new SoftwareDtoWithInstallPath
                {
                    Name = x.DisplayName,
                    Publisher = x.Publisher,
                    Version = x.Version,
                    InstallationDate = GetDateValue(x.InstallDate),
                    InstallLocation = x.InstallLocation
                })
                .ToList();

            var softwareWithoutGuid = entriesWithoutGuid?.registryEntry
                ?.Select(x => new SoftwareDtoWithInstallPath
                {
                    Name = x.DisplayName,
                    Publisher = x.Publisher,
                    Version = x.Version,
                    InstallationDate = GetDateValue(x.InstallDate),
                    InstallLocation = x.InstallLocation
                })
                .ToList() ?? new List<SoftwareDtoWithInstallPath>();

            var softwareWithDuplicateGuid = duplicateGuidEntries
                .Select(x =>
                {
                    // Name, version, publisher and location come from the first registry entry in
                    // the group. The install date comes from the first entry whose InstallDate is
                    // not empty. If there is none, the value passed is null and the date stays
                    // null.
                    var registryEntry = x
                        ?.registryEntry?.First();

                    return new SoftwareDtoWithInstallPath
                    {
                        Name = registryEntry?.DisplayName,
                        Publisher = registryEntry?.Publisher,
                        Version = registryEntry?.Version,
                        InstallationDate = GetDateValue(x?.registryEntry?.FirstOrDefault(y => y?.InstallDate != string.Empty)?.InstallDate),
                        InstallLocation = registryEntry?.InstallLocation
                    };
                })
                .ToList();

            softwareDtos.AddRange(softwareWithDuplicateGuid);
            softwareDtos.AddRange(softwareWithoutGuid);

            // Keeps the system components whose display name has no registry entry lacking a
            // SystemComponent value.
            var redundantMicrosoftUpdates = systemComponents
                .Where(x => !registryEntries.Any(y => y.DisplayName == x.Name && !y.SystemComponent.HasValue))
                .ToArray();
            // Matching against softwareDtos uses the Name, Version and Publisher tuple, and the
            // left-side DTO is the selected result.
            var distinctSoftwareTuples = softwareDtos
                .LeftExcludingJoin(redundantMicrosoftUpdates, x => (x.Name, x.Version, x.Publisher), y => (y.Name, y.Version, y.Publisher), (x, y) => x)
                .ToArray();

            // This must run after the ToList calls above, because those calls perform all GetValue
            // reads. Disposing the subkeys earlier would break the reads.
            subKeys.ForEach(key => key.Dispose());

            return distinctSoftwareTuples;
        }

        /// <summary>
        /// Returns null for null, empty or unparsable input instead of throwing.
        /// </summary>
        private DateTime? GetDateValue(string installDate)
        {
            // In a format string the slash means the culture's date separator, which is a dot for
            // de-DE. The first format therefore expects day, month and year separated by dots, and
            // the second expects eight digits with no separators.
            var formats = new[] { "dd/MM/yyyy", "yyyyMMdd" };
            if (DateTime.TryParseExact(installDate, formats, new CultureInfo("de-DE"), DateTimeStyles.None, out var result))
            {
                return result;
            }

            return null;
        }
    }
}
