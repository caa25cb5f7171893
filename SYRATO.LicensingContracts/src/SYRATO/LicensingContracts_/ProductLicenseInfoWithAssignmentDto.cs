using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class ProductLicenseInfoWithAssignmentDto
    {
        [DataMember(Order = 1)]
        public ProductLicenseInfoDto ProductLicenseInfo { get; set; }
        [DataMember(Order = 2)]
        public LicenseAssignmentDto[] ProductLicenseAssignment { get; set; }
    }
}
