using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class DifferingSellezoIds
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string CurrentSellezoId { get; set; }
        [DataMember(Order = 3)]
        public string GeneratedSellezoId { get; set; }
    }
}
