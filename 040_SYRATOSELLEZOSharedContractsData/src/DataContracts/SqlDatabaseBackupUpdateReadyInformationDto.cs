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
    }
}
