using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class TseProtocolEntryInfo
    {
        [DataMember(Order = 1)]
        public int CompanyId { get; set; }
        [DataMember(Order = 2)]
        public string CashTerminalSerialNumber { get; set; }
        [DataMember(Order = 3)]
        public DateTime Date { get; set; }
        [DataMember(Order = 4)]
        public DateTime CreateDate { get; set; }
    }
}
