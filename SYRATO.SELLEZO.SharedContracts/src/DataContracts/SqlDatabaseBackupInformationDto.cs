using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlDatabaseBackupInformationDto
    {
        [DataMember(Order = 1)]
        public string Hostname { get; set; }
        [DataMember(Order = 2)]
        public string Instance { get; set; }
        [DataMember(Order = 3)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 4)]
        public int DatabaseSize { get; set; }
        [DataMember(Order = 5)]
        public int ProtocolFileSize { get; set; }
        [DataMember(Order = 6)]
        public int ProtocolFileSizeUsed { get; set; }
        [DataMember(Order = 7)]
        public DateTime LastDateCheckDb { get; set; }
        [DataMember(Order = 8)]
        public string RecoveryModel { get; set; }
        [DataMember(Order = 9)]
        public List<SqlLastBackupInformationDto> LastBackupInformations { get; set; }
    }
}
