using System;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class SqlServerVersionInfos
    {
        [DataMember(Order = 1)]
        public string Edition { get; set; }
        [DataMember(Order = 2)]
        public string ProductLevel { get; set; }
        [DataMember(Order = 3)]
        public string ProductName { get; set; }
        [DataMember(Order = 4)]
        public Version SqlServerVersion { get; set; }
        [DataMember(Order = 5)]
        public string FullQualifiedName { get; set; }
        [DataMember(Order = 6)]
        public string MachineName { get; set; }
        [DataMember(Order = 7)]
        public string SqlServerName { get; set; }
        [DataMember(Order = 8)]
        public string SqlServerInstanceName { get; set; }
    }
}
