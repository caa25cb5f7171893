using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class LicenseInfoWithUserRestrictionDto : ProductLicenseInfoDto
    {
        [DataMember(Order = 1)]
        public bool Restricted { get; set; }
    }
}
