using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ProductSetupInformation
    {
        [DataMember(Order = 1)]
        public Guid SetupId { get; set; }
        [DataMember(Order = 2)]
        public Guid ProductId { get; set; }
        [DataMember(Order = 3)]
        public string Name { get; set; }
        [DataMember(Order = 4)]
        public string Version { get; set; }
    }
}
