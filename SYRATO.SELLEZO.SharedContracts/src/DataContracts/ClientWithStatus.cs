using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientWithStatus
    {
        [DataMember(Order = 1)]
        public string MachineName { get; set; }
        [DataMember(Order = 2)]
        public ClientStatus ClientStatus { get; set; }
        [DataMember(Order = 3)]
        public string Process { get; set; }
    }
}
