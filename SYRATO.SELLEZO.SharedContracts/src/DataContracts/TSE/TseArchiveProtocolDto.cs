using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class TseArchiveProtocolDto
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string SellezoId { get; set; }
        [DataMember(Order = 3)]
        public int CompanyId { get; set; }
        [DataMember(Order = 4)]
        public string CashTerminalSerialNumber { get; set; }
        [DataMember(Order = 5)]
        public DateTime ArchivedDate { get; set; }
        [DataMember(Order = 6)]
        public DateTime? DataDate { get; set; }
        [DataMember(Order = 7)]
        public bool HasData { get; set; }
    }
}
