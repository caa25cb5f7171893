using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public enum ConditionTypeForLicense
    {
        [EnumMember]
        Vcs,
        [EnumMember]
        Tcs,
        [EnumMember]
        ProductDays,
        [EnumMember]
        ProductStates
    }
}
