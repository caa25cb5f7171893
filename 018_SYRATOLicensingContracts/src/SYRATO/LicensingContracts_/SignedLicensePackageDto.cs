using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class SignedLicensePackageDto
    {
        [DataMember(Order = 1)]
        public string Package { get; set; }
        [DataMember(Order = 2)]
        public string Signature { get; set; }
    }
}
