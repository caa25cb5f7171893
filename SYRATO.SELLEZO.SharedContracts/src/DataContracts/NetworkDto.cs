using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class NetworkDto
    {
        [DataMember(Order = 1)]
        public string IpAddress { get; set; }
        [DataMember(Order = 2)]
        public string MacAddress { get; set; }
        [DataMember(Order = 3)]
        public List<NetworkInfoDto> NetworkList { get; set; }
    }
}
