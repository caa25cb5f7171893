using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ProtocolDto
    {
        [DataMember(Order = 1)]
        public string MachineName { get; set; }
        [DataMember(Order = 2)]
        public string Action { get; set; }
        [DataMember(Order = 3)]
        public string Arguments { get; set; }
        [DataMember(Order = 4)]
        public int? ExitCode { get; set; }
        [DataMember(Order = 5)]
        public string ProcessName { get; set; }
        [DataMember(Order = 6)]
        public DateTime? TimeStamp { get; set; }
        [DataMember(Order = 7)]
        public ClientStatus Status { get; set; }
    }
}
