namespace SYRATO.LicensingContracts_
{
    /// <summary>
    /// Result of <see cref="ILicenseServiceSignalR.GetLicense"/> (concurrent seats of the licence
    /// package). Not the state of the legacy DB licensing, SYRATO.Licensing.LicenseGetState.
    /// </summary>
    public enum LicenseGetState
    {
        NoError = 0,
        LicenseInformationNotFound = 1,
        OutOfDate = 2,
        UserInPackage = 3,
        NoFreeLicenses = 4
    }
}
