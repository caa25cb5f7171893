using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class TseArchiveProtocolDto
    {
        [DataMember(Order = 1)]
        public int CompanyId { get; set; }
        [DataMember(Order = 2)]
        public string CashTerminalSerialNumber { get; set; }
        [DataMember(Order = 3)]
        public DateTime? DataDate { get; set; }
        [DataMember(Order = 4)]
        public string Message { get; set; }
    }
}
