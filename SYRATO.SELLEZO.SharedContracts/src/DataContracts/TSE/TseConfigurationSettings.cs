using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class TseConfigurationSettings
    {
        [DataMember(Order = 1)]
        public int CompanyId { get; set; }
        [DataMember(Order = 2)]
        public string TseConfiguration { get; set; }
        [DataMember(Order = 3)]
        public string TseFccInformation { get; set; }
        [DataMember(Order = 4)]
        public string TseInformation { get; set; }
        [DataMember(Order = 5)]
        public string TseSerialNo { get; set; }
    }
}
