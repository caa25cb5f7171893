using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public enum LogTypeSqlMaintenance
    {
        [EnumMember]
        Info,
        [EnumMember]
        Error
    }
}
