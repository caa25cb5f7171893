using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    /// <summary>
    /// Two cache entries are one licence use when user id, licence id and user name (ignoring case) match.
    /// </summary>
    public class LicenseCacheEqualityComparer : IEqualityComparer<LicenseCache>
    {
        public bool Equals(LicenseCache x, LicenseCache y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;

            return x.UserId == y.UserId && x.LicenseId == y.LicenseId
                   && string.Equals(x.Username, y.Username, StringComparison.CurrentCultureIgnoreCase);
        }

        public int GetHashCode(LicenseCache obj)
        {
            return (obj.UserId, obj.LicenseId).GetHashCode();
        }
    }
}
