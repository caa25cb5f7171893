using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ConcurrentProductLicenseInfo
    {
        [DataMember(Order = 1)]
        public int ProductId { get; set; }
        [DataMember(Order = 2)]
        public string ProductName { get; set; }
        [DataMember(Order = 3)]
        public int Count { get; set; }
        [DataMember(Order = 4)]
        public ConditionTypeForLicense ConditionType { get; set; }
        [DataMember(Order = 5)]
        public List<string> LicenseProductGroups { get; set; }
    }
}
