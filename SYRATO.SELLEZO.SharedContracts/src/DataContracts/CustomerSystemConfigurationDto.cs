using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class CustomerSystemConfigurationDto
    {
        [DataMember(Order = 1)]
        public OsaSellezoDto OsaSellezoId { get; set; }
        [DataMember(Order = 2)]
        public string SystemInfo { get; set; }
    }
}
