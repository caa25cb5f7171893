using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class DatabaseBackupCheckTextModel
    {
        [DataMember(Order = 1)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 2)]
        public bool Ready { get; set; }
        [DataMember(Order = 3)]
        public string DbccText { get; set; }
        [DataMember(Order = 4)]
        public string BackupStatusText { get; set; }
    }
}
