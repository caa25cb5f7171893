using System;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class SqlServerVersionInfos
    {
        [DataMember(Order = 1)]
        public string ServerName { get; set; }
        [DataMember(Order = 2)]
        public string Version { get; set; }
    }
}
