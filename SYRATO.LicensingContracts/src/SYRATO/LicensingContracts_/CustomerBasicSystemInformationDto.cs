using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class CustomerBasicSystemInformationDto
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string SellezoId { get; set; }
        [DataMember(Order = 3)]
        public IEnumerable<string> Clients { get; set; }
        [DataMember(Order = 4)]
        public string ClientsHash { get; set; }
        [DataMember(Order = 5)]
        public IEnumerable<SqlServerVersionInfos> SqlServerInfos { get; set; }
        [DataMember(Order = 6)]
        public VxsInfos VxsInfos { get; set; }
        [DataMember(Order = 7)]
        public IEnumerable<CustomerConfiguredConnection> CustomerConfiguredConnections { get; set; }
    }
}
