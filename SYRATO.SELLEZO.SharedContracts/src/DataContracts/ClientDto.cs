using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientDto
    {
        [DataMember(Order = 1)]
        public string MachineName { get; set; }
        [DataMember(Order = 2)]
        public string UserDomainName { get; set; }
        [DataMember(Order = 3)]
        public string UserName { get; set; }
        [DataMember(Order = 4)]
        public string OsName { get; set; }
        [DataMember(Order = 5)]
        public string OsVersion { get; set; }
        [DataMember(Order = 6)]
        public bool OsIs64BitSystem { get; set; }
        [DataMember(Order = 7)]
        public DateTime LastRefresh { get; set; }
        [DataMember(Order = 8)]
        public string ConfiguredServerAddress { get; set; }
        [DataMember(Order = 9)]
        public int NetFrameworkVersion { get; set; }
        [DataMember(Order = 10)]
        public bool RegAsmPossible { get; set; }
        [DataMember(Order = 11)]
        public HardwareDto Hardware { get; set; }
        [DataMember(Order = 12)]
        public NetworkDto Network { get; set; }
        [DataMember(Order = 13)]
        public SecurityDto Security { get; set; }
        [DataMember(Order = 14)]
        public List<SoftwareDtoWithInstallPath> Software { get; set; }
        [DataMember(Order = 15)]
        public ClientStatus Status { get; set; }
        [DataMember(Order = 16)]
        public Version ClientVersion { get; set; }
        [DataMember(Order = 17)]
        public List<TaskEventRecordDto> TaskEventLog { get; set; }
        [DataMember(Order = 18)]
        public bool DriveHasEnoughFreeSpace { get; set; }
        [DataMember(Order = 19)]
        public bool MachineWasRebootedRecently { get; set; }
    }
}
