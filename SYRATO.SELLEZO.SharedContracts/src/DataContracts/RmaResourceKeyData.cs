using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class RmaResourceKeyData
    {
        [DataMember(Order = 1)]
        public int? Id { get; set; }
        [DataMember(Order = 2)]
        public Guid? Key { get; set; }
    }
}
