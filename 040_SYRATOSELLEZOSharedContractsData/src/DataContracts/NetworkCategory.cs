using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public enum NetworkCategory
    {
        [EnumMember]
        Public,
        [EnumMember]
        Private,
        [EnumMember]
        Authenticated,
        [EnumMember]
        NotDefined
    }
}
