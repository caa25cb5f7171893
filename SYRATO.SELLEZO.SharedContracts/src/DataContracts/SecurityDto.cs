using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SecurityDto
    {
        [DataMember(Order = 1)]
        public IEnumerable<string> AntivirusSoftware { get; set; }
        [DataMember(Order = 2)]
        public IEnumerable<FirewallDto> ThirdPartyFirewalls { get; set; }
        [DataMember(Order = 3)]
        public bool WindowsFirewallEnabled { get; set; }
    }
}
