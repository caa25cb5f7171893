using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlDatabaseInformationViewModel
    {
        [DataMember(Order = 1)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 2)]
        public string Instance { get; set; }
        [DataMember(Order = 3)]
        public string Hostname { get; set; }
        [DataMember(Order = 4)]
        public string RecoveryModel { get; set; }
        [DataMember(Order = 5)]
        public bool MakeBackup { get; set; }
        [DataMember(Order = 6)]
        public bool Selectable { get; set; }
    }
}
