using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SyratoProductId2VvwIdMapping
    {
        [DataMember(Order = 1)]
        public int ApplicationId { get; set; }
        [DataMember(Order = 2)]
        public Guid VvwId { get; set; }
    }
}
