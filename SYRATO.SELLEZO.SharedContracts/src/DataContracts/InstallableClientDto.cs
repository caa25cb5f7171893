using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class InstallableClientDto
    {
        [DataMember(Order = 1)]
        public string MachineName { get; set; }
        [DataMember(Order = 2)]
        public string IpAddress { get; set; }
        [DataMember(Order = 3)]
        public ClientStatus Status { get; set; }
    }
}
