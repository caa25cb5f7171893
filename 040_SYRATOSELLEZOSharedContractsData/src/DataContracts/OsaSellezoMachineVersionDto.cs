using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class OsaSellezoMachineVersionDto
    {
        [DataMember(Order = 1)]
        public OsaSellezoDto OsaSellezoDto { get; set; }
        [DataMember(Order = 2)]
        public string MachineName { get; set; }
        [DataMember(Order = 3)]
        public string Version { get; set; }
    }
}
