/*
 * Hands out concurrent license seats and keeps an in-memory cache of who holds which license.
 * GetLicense runs under a lock and checks, in this order: an existing seat, known license info,
 * validity today, user restrictions and free seats. It adds a cache entry only when all checks
 * pass. Restrictions and the old-license-method flag are loaded in the constructor and can be
 * refreshed on request; a daily timer also refreshes the flag. LogOffUser frees all of a user's
 * seats.
 */
using Common.Logging;
using SYRATO.CommonClasses;
using SYRATO.CommonExtensions;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace SYRATO.LicenseServer_
{
    class LicenseServiceSignalR : ILicenseServiceSignalR
    {
        readonly ILog _log = LogManager.GetLogger<LicenseServiceSignalR>();
        /// <summary>
        /// Duplicates are decided by LicenseCacheEqualityComparer, not by reference equality.
        /// </summary>
        private readonly HashSet<LicenseCache> _licenseCache;
        private readonly ILicenseInfo _licenseInfo;
        private readonly ILicenseRestrictionsManager _licenseRestrictions;
        private bool _useOldLicenseMethod;
        private List<LicenseWithRestrictions> _usersRestrictions;
        private readonly object _cacheLock = new object();
        private readonly Timer _useOldLicenseMethodRefreshTimer;

        public LicenseServiceSignalR(ILicenseInfo licenseInfo, ILicenseRestrictionsManager licenseRestrictions)
        {
            _licenseCache = new HashSet<LicenseCache>(new LicenseCacheEqualityComparer());
            _licenseRestrictions = licenseRestrictions;
            _usersRestrictions = licenseRestrictions.LoadAll();
            _licenseInfo = licenseInfo;
            _licenseRestrictions = licenseRestrictions;

            _useOldLicenseMethod = licenseInfo.UseOldLicenseMethod();
            // The interval is one day in milliseconds (86,400,000). Elapsed runs on a thread-pool
            // thread, outside _cacheLock.
            _useOldLicenseMethodRefreshTimer = new Timer(TimeSpan.FromDays(1).TotalMilliseconds);
            _useOldLicenseMethodRefreshTimer.Elapsed +=
                (sender, args) => RefreshUseOldLicenseMethodBool();
            _useOldLicenseMethodRefreshTimer.Start();
        }

        public LicenseGetState GetLicense(GetLicenseParams getLicenseParams)
        {
            lock (_cacheLock)
            {
                // License infos are reread from ILicenseInfo on every call, which also recounts
                // the assignments.
                var licenseInfos = _licenseInfo.GetLicenseInfos().ToList();
                _log.Trace(m => m("Lizenz abrufen. Parameter: {0}, {1}, {2}", getLicenseParams.LicenseId,
                    getLicenseParams.Username, getLicenseParams.UserId));

                // A repeat request with the same user id, license id and user name
                // (case-insensitive) succeeds without taking another seat.
                if (_licenseCache.Any(x =>
                        x.UserId == getLicenseParams.UserId &&
                        x.LicenseId == getLicenseParams.LicenseId &&
                        string.Equals(x.Username, getLicenseParams.Username,
                            StringComparison.CurrentCultureIgnoreCase)))
                {
                    return LicenseGetState.NoError;
                }

                var licenseInfo = licenseInfos.Where(x => x.ProductId == getLicenseParams.LicenseId).ToList();
                if (!licenseInfo.Any())
                {
                    return LicenseGetState.LicenseInformationNotFound;
                }

                // Several info entries can share a product id, and only those whose time range
                // contains today are kept.
                var filteredLicenses =
                    licenseInfo.Where(
                        x => DateTime.Today.IsInRange(new TimeRange(x.TimeRangeStart, x.TimeRangeEnd))).ToList();

                if (!filteredLicenses.Any())
                {
                    return LicenseGetState.OutOfDate;
                }

                if (!UserHasRight(getLicenseParams.LicenseId, getLicenseParams.Username))
                {
                    return LicenseGetState.UserInPackage;
                }

                // Seats are summed over all valid entries and compared with the cached holders of
                // this license. For example, entries with 3 and 2 licenses and 5 cached holders
                // give 0, so the result is NoFreeLicenses.
                if (filteredLicenses.Sum(x => x.LicenseCount) -
                    _licenseCache.Count(x => x.LicenseId == getLicenseParams.LicenseId) <= 0)
                {
                    return LicenseGetState.NoFreeLicenses;
                }

                // The new cache entry takes its product id and name from the first valid entry.
                var licenseInfoDto = filteredLicenses.First();
                _licenseCache.Add(new LicenseCache
                {
                    UserId = getLicenseParams.UserId,
                    LicenseId = licenseInfoDto.ProductId,
                    Username = getLicenseParams.Username,
                    IpAddress = getLicenseParams.IpAddress,
                    LicenseName = licenseInfoDto.ProductName,
                    Application = getLicenseParams.Application,
                });

                return LicenseGetState.NoError;
            }
        }

        /// <summary>
        /// If the first restriction is marked Restricted, the list works as an allow-list and only
        /// listed user names pass. Otherwise it works as a deny-list and listed names are refused.
        /// A license with no restriction entry, or with an empty list, lets everyone pass. Names
        /// are compared case-insensitively.
        /// </summary>
        private bool UserHasRight(int licenseId, string userName)
        {
            var usersRestrictions = _usersRestrictions.FirstOrDefault(x => x.LicenseId == licenseId);

            if (usersRestrictions?.Restrictions == null || !usersRestrictions.Restrictions.Any())
            {
                return true;
            }

            var foundRestriction =
                usersRestrictions.Restrictions.FirstOrDefault(x => string.Equals(x.Condition, userName,
                    StringComparison.CurrentCultureIgnoreCase));

            if (usersRestrictions.Restrictions.FirstOrDefault() != null &&
                usersRestrictions.Restrictions.First().Restricted)
            {
                return foundRestriction != null;
            }

            return foundRestriction == null;
        }

        public void LogOffUser(Guid userId)
        {
            // ToList takes a snapshot of the matches, so the set is not changed while it is being
            // enumerated.
            var removeFromCache = _licenseCache.Where(x => x.UserId.Equals(userId)).ToList();
            removeFromCache.ForEach(x => _licenseCache.Remove(x));
        }

        /// <summary>
        /// Repeats the existence and date checks of GetLicense but ignores seat counts and
        /// restrictions.
        /// </summary>
        public bool LicenseAvailable(int licenseId)
        {
            var licenseInfos = _licenseInfo.GetLicenseInfos().ToList();
            var filteredLicenses = licenseInfos.Where(x => x.ProductId == licenseId).ToList();

            if (!filteredLicenses.Any())
            {
                return false;
            }

            var filteredByDate = filteredLicenses.Where(
                x => DateTime.Today.IsInRange(new TimeRange(x.TimeRangeStart, x.TimeRangeEnd))).ToList();

            if (!filteredByDate.Any())
            {
                return false;
            }

            return true;
        }

        public List<LicenseCache> GetCache()
        {
            // Returns a copy, so changing the returned list does not change the cache.
            return _licenseCache.ToList();
        }

        public void RefreshUsersRestrictions()
        {
            // Replaces the list reference, and GetLicense uses the new list on its next lookup.
            _usersRestrictions = _licenseRestrictions.LoadAll();
        }

        public void RefreshUseOldLicenseMethodBool()
        {
            _useOldLicenseMethod = _licenseInfo.UseOldLicenseMethod();
            _log.Trace(m => m("Lizenzsystem wird neu abgerufen. useOldLicenseMethod: {0} ", _useOldLicenseMethod));
        }

        public int LicenseCount(int licenseId)
        {
            return _licenseInfo.CountLicenses(licenseId);
        }

        /// <summary>
        /// Returns the stored flag without querying ILicenseInfo again.
        /// </summary>
        public bool UseOldLicenseMethod() => _useOldLicenseMethod;
    }
}
