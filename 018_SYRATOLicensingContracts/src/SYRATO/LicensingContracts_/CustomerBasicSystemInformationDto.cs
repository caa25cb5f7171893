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
        public IEnumerable<SqlServerVersionInfos> SqlServerInfos { get; set; }
        [DataMember(Order = 5)]
        public VxsInfos VxsInfos { get; set; }
        [DataMember(Order = 6)]
        public List<CustomerConfiguredConnection> CustomerConfiguredConnections { get; set; }
    }
}
