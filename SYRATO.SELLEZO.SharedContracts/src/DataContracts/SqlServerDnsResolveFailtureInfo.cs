using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlServerDnsResolveFailtureInfo
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string SellezoId { get; set; }
        [DataMember(Order = 3)]
        public string MachineName { get; set; }
        [DataMember(Order = 4)]
        public string SqlServerName { get; set; }
    }
}
