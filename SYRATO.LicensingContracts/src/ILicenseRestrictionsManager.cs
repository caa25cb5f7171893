/*
 * Loads a LicenseWithRestrictions for one int license id, or all of them as a List.
 */
using System.Collections.Generic;

namespace SYRATO.LicensingContracts_
{
    public interface ILicenseRestrictionsManager
    {
        LicenseWithRestrictions Load(int licenseId);

        List<LicenseWithRestrictions> LoadAll();
    }
}
