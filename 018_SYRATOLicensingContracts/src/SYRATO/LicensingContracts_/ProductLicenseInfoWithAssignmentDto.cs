using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class ProductLicenseInfoWithAssignmentDto : ProductLicenseInfoDto
    {
        [DataMember(Order = 1)]
        public bool ProductLicenseAssignment { get; set; }
    }
}
