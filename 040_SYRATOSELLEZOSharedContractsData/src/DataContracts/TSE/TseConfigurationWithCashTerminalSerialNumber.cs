using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class TseConfigurationWithCashTerminalSerialNumber
    {
        [DataMember(Order = 1)]
        public TseConfiguration TseConfiguration { get; set; }
        [DataMember(Order = 2)]
        public string CashTerminalSerialNumber { get; set; }
    }
}
