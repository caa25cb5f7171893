/*
 * Holds process-wide shared state in static members: a timestamp, a string-to-string map, and
 * string-keyed lists of license records, with no locking of its own.
 */
using SYRATO.Licensing.DataContracts;
using System;
using System.Collections.Generic;

namespace SYRATO.Licensing
{
    internal static class GlobalCache
    {
        public static DateTime CacheInitialized { get; set; }
        public static Dictionary<string, string> CachedInstallationKeys { get; } = new Dictionary<string, string>();

        public static Dictionary<string, List<SyratoSystemLicenses>> AvailableLicenses { get; } = new Dictionary<string, List<SyratoSystemLicenses>>();
    }
}
