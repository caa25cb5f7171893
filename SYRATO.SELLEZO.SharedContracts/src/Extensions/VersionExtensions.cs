using System;

namespace SYRATO.SELLEZO.SharedContracts_.Extensions
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Sets the parts a Version leaves undefined (-1) to 0, so "1.2" compares equal to "1.2.0.0".
        /// </summary>
        public static Version ToVersionWithoutUndefined(this Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }
    }
}
