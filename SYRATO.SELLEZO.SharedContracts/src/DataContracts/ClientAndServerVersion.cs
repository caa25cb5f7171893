using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientAndServerVersion
    {
        [DataMember(Order = 1)]
        public SerializableVersion Client { get; set; }
        [DataMember(Order = 2)]
        public SerializableVersion Server { get; set; }
    }
}
