using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class UpdateableClientDto
    {
        [DataMember(Order = 1)]
        public string MachineName { get; set; }
        [DataMember(Order = 2)]
        public string IpAddress { get; set; }
        [DataMember(Order = 3)]
        public ClientStatus Status { get; set; }
        [DataMember(Order = 4)]
        public string Version { get; set; }
    }
}
