using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlLastBackupInformationDto
    {
        [DataMember(Order = 1)]
        public DateTime? LastBackup { get; set; }
    }
}
