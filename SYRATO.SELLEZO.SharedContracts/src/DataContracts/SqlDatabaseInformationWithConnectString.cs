using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlDatabaseInformationWithConnectString
    {
        [DataMember(Order = 1)]
        public string Hostname { get; set; }
        [DataMember(Order = 2)]
        public string Instance { get; set; }
        [DataMember(Order = 3)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 4)]
        public string ConnectionString { get; set; }
    }
}
