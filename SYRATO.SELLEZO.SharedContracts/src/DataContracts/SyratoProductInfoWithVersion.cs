using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SyratoProductInfoWithVersion
    {
        [DataMember(Order = 1)]
        public int ApplicationId { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string Version { get; set; }
    }
}
