using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlMaintenanceInformation
    {
        [DataMember(Order = 1)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 2)]
        public string Instance { get; set; }
        [DataMember(Order = 3)]
        public string HostName { get; set; }
        [DataMember(Order = 4)]
        public DateTime? LastBackupDiffential { get; set; }
        [DataMember(Order = 5)]
        public DateTime? LastBackupFull { get; set; }
        [DataMember(Order = 6)]
        public DateTime? LastBackupLog { get; set; }
        [DataMember(Order = 7)]
        public string BackupPath { get; set; }
    }
}
