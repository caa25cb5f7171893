using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientScheduledUpdates
    {
        [DataMember(Order = 1)]
        public string MachineName { get; set; }
        [DataMember(Order = 2)]
        public IEnumerable<Guid> UpdateFileIds { get; set; }
        [DataMember(Order = 3)]
        public DateTime? ScheduledTime { get; set; }
    }
}
