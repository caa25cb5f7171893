using System.Collections.Generic;
using System.Runtime.Serialization;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class ConcurrentProductLicenseInfo : ProductLicenseInfoDto
    {
        [DataMember(Order = 11)]
        public ConditionTypeForLicense ConditionType { get; set; }
        [DataMember(Order = 12)]
        public List<string> LicenseProductGroups { get; set; }
    }
}
