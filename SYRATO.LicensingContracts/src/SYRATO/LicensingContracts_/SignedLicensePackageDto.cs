using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class SignedLicensePackageDto
    {
        [DataMember(Order = 1)]
        public LicensePackageDto LicensePackageDto { get; set; }
        [DataMember(Order = 2)]
        public byte[] Signature { get; set; }
    }
}
