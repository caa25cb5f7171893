using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class RmaResourceData
    {
        [DataMember(Order = 1)]
        public RmaResourceKeyData RmaResourceKeyData { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string AssignedPlanningGroupName { get; set; }
    }
}
