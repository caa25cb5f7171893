using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SellezoErrorInfo
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string SellezoId { get; set; }
        [DataMember(Order = 3)]
        public string MachineName { get; set; }
        [DataMember(Order = 4)]
        public string Type { get; set; }
        [DataMember(Order = 5)]
        public string Message { get; set; }
    }
}
