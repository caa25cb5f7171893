using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class AcceptanceProtocol
    {
        [DataMember(Order = 1)]
        public OsaSellezoDto osaSellezoIds { get; set; }
        [DataMember(Order = 2)]
        public string Description { get; set; }
        [DataMember(Order = 3)]
        public List<FailedAcceptanceProtocol> FailedAcceptanceProtocols { get; set; }
        [DataMember(Order = 4)]
        public List<SuccessfulAcceptanceProtocol> SuccessfulAcceptanceProtocols { get; set; }
    }
}
