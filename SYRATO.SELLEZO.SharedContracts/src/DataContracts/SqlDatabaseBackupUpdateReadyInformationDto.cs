using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlDatabaseBackupUpdateReadyInformationDto
    {
        [DataMember(Order = 1)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 2)]
        public int DatabaseType { get; set; }
        [DataMember(Order = 3)]
        public DateTime? LastDbcc { get; set; }
        [DataMember(Order = 4)]
        public bool DbccNoPermission { get; set; }
        [DataMember(Order = 5)]
        public string RecoveryModel { get; set; }
        [DataMember(Order = 6)]
        public SqlLastBackupAndCopyInformationDto LastFullBackup { get; set; }
        [DataMember(Order = 7)]
        public SqlLastBackupAndCopyInformationDto LastDiffBackup { get; set; }
        [DataMember(Order = 8)]
        public SqlLastBackupAndCopyInformationDto LastTransactionBackup { get; set; }
        [DataMember(Order = 9)]
        public DateTime? LastVss { get; set; }
    }
}
