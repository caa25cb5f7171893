using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlMaintenanceSettingsDto
    {
        [DataMember(Order = 1)]
        public bool BackupEnabled { get; set; }
        [DataMember(Order = 2)]
        public JobRecurrencePatternDto FullBackupPattern { get; set; }
        [DataMember(Order = 3)]
        public JobRecurrencePatternDto DifferentialBackupPattern { get; set; }
        [DataMember(Order = 4)]
        public JobRecurrencePatternDto BackupLogPattern { get; set; }
        [DataMember(Order = 5)]
        public SqlMaintenanceSignalisationDto Signalisation { get; set; }
        [DataMember(Order = 6)]
        public IEnumerable<SqlDatabaseInformationDto> DatabaseExceptions { get; set; }
        [DataMember(Order = 7)]
        public int CleanupTimeWeeks { get; set; }
        [DataMember(Order = 8)]
        public int CommandTimeout { get; set; }
        [DataMember(Order = 9)]
        public IEnumerable<SqlBackupInformationDto> BackupInformations { get; set; }
    }
}
