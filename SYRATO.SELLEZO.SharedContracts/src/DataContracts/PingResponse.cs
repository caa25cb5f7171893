using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class PingResponse
    {
        [DataMember(Order = 1)]
        public string ServiceMainAssembly { get; set; }
        [DataMember(Order = 2)]
        public string Version { get; set; }
        [DataMember(Order = 3)]
        public DateTime Timestamp { get; set; }
    }
}
