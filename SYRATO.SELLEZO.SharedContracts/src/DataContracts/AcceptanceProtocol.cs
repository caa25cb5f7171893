using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class AcceptanceProtocol
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public OsaSellezoDto osaSellezoIds { get; set; }
        [DataMember(Order = 3)]
        public string Description { get; set; }
        [DataMember(Order = 4)]
        public DateTime Created { get; set; }
        [DataMember(Order = 5)]
        public IEnumerable<FailedAcceptanceProtocol> FailedAcceptanceProtocols { get; set; }
        [DataMember(Order = 6)]
        public IEnumerable<SuccessfulAcceptanceProtocol> SuccessfulAcceptanceProtocols { get; set; }
    }
}
