/*
 * Plain interface without WCF attributes. It covers license checkout by GetLicenseParams, user
 * log-off, availability and count per int license id, and reading the cache. It also refreshes
 * restriction and UseOldLicenseMethod state.
 */
using System;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.LicensingContracts_
{
    public interface ILicenseServiceSignalR
    {
        LicenseGetState GetLicense(GetLicenseParams getLicenseParams);
        void LogOffUser(Guid userId);
        bool LicenseAvailable(int licenseId);
        List<LicenseCache> GetCache();
        bool UseOldLicenseMethod();
        void RefreshUsersRestrictions();
        void RefreshUseOldLicenseMethodBool();
        int LicenseCount(int licenseId);
    }
}
