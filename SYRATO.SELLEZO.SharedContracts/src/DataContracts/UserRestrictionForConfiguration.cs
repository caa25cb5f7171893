using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class UserRestrictionForConfiguration
    {
        [DataMember(Order = 1)]
        public string Condition { get; set; }
        [DataMember(Order = 2)]
        public bool Active { get; set; }
    }
}
