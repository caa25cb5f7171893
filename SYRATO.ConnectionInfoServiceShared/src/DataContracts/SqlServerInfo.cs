/*
 * Data contract for one SQL Server instance: server and instance name, whether it is clustered,
 * and its version carried as a System.Version.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.ConnectionInfoServiceShared.DataContracts
{
    [DataContract]
    public class SqlServerInfo
    {
        [DataMember(Order = 1)]
        public string ServerName { get; set; }

        [DataMember(Order = 2)]
        public string InstanceName { get; set; }

        [DataMember(Order = 3)]
        public bool IsClustered { get; set; }

        [DataMember(Order = 4)]
        public Version Version { get; set; }
    }
}
