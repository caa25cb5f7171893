/*
 * Fixes the integer behind each license kind, license type and result state explicitly, so
 * renaming or reordering members keeps their numbers.
 */
namespace SYRATO.Licensing
{
    public enum DefLicenseKind
    {
        licenseSingle = 0,
        licenseMultiuser = 1
    }

    public enum DefLicenseType
    {
        Vollversion = 0,
        Demoversion = 1,
        Datum = 2,
        Volumen = 3,
        StartUp = 4,
        StartUpShort = 5,
        RecreateVerifyKey = 6,
        KillAllLicences = 7,
        KillAllNonStartupLicences = 8
    }

    public enum LicenseGetState
    {
        /// <summary>
        /// Being zero, OK is also the default value, so an unset State reads as success.
        /// </summary>
        OK = 0,
        NoFreeLicenses = 1,
        DateExpired = 2,
        UserNotLoggedIn = 3,
        VerifyKeyInvalid = 4,
        UserNotAllowed = 5,
        LicenseUnknown = 6,
        NoVolumeLeft = 7,
        SingleUserLicense = 8,
        Unknown = 9,
        DatabaseError = 10
    }
}
