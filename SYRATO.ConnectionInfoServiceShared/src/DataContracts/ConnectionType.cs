/*
 * Describes a connection type by application id, name and Kind. EnumMember on every Kind value
 * lets each serialize by name, and an unset Kind is None.
 */
using System.Runtime.Serialization;

namespace SYRATO.ConnectionInfoServiceShared.DataContracts
{
    [DataContract]
    public class ConnectionType
    {
        [DataMember(Order = 1)]
        public int ApplicationId { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }

        [DataMember(Order = 3)]
        public Kind Kind { get; set; }
    }

    [DataContract]
    public enum Kind
    {
        [EnumMember] None,
        [EnumMember] Database,
        [EnumMember] Service,
        [EnumMember] SellezoConnectionType,
        [EnumMember] Client
    }
}
