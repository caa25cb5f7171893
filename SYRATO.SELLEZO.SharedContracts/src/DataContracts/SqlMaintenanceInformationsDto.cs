using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlMaintenanceInformationsDto
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string SellezoId { get; set; }
        [DataMember(Order = 3)]
        public SqlMaintenanceSettingsDto MaintenanceSettings { get; set; }
        [DataMember(Order = 4)]
        public List<SqlDatabaseBackupInformationDto> DatabaseBackupInformations { get; set; }
    }
}
