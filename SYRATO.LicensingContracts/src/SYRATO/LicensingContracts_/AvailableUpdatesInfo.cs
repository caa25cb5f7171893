using System;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class AvailableUpdatesInfo
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string SellezoId { get; set; }
        [DataMember(Order = 3)]
        public string Updates { get; set; }
        [DataMember(Order = 4)]
        public string Ip { get; set; }
    }
}
