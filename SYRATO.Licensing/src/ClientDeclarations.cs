namespace SYRATO.Licensing
{
    internal class LocalLicenseInfo
    {
        public int LicenseId { get; set; }
        public string LicenseKey { get; set; }
        public System.DateTime CreateDate { get; set; }
        public System.DateTime ParameterDate { get; set; }
    }

    /// <summary>
    /// UsedLicenseId is a Guid, the same type as SyratoSystemLicenses.Id, not the int LicenseId
    /// used elsewhere.
    /// </summary>
    internal class GetLicenseReturnValue
    {
        public LicenseGetState State { get; set; }
        public System.Guid UsedLicenseId { get; set; }
    }
}
