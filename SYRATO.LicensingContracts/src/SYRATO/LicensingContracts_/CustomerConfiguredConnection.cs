using System;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class CustomerConfiguredConnection
    {
        [DataMember(Order = 1)]
        public string ConnectionType { get; set; }
        [DataMember(Order = 2)]
        public string ConnectionName { get; set; }
        [DataMember(Order = 3)]
        public string MachineName { get; set; }
        [DataMember(Order = 4)]
        public string SqlServerDataSource { get; set; }
        [DataMember(Order = 5)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 6)]
        public DateTime? LastBackupDate { get; set; }
        [DataMember(Order = 7)]
        public string DatabaseSize { get; set; }
    }
}
