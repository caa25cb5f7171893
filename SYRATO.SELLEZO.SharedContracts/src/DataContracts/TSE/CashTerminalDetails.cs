using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class CashTerminalDetails
    {
        [DataMember(Order = 1)]
        public int CompanyId { get; set; }
        [DataMember(Order = 2)]
        public string SerialNumber { get; set; }
    }
}
