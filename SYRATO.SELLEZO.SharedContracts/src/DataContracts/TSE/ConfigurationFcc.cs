using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class ConfigurationFcc
    {
        [DataMember(Order = 1)]
        public string CashPointPasswort { get; set; }
    }
}
