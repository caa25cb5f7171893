using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public enum EmailType
    {
        [EnumMember]
        Sellezo,
        [EnumMember]
        Technical,
        [EnumMember]
        Updates,
        [EnumMember]
        Invoice,
        [EnumMember]
        SupportInformation
    }
}
