/*
 * Data contract for one discovered endpoint: its address, contract interface name and scope,
 * serialized in member order.
 */
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ServiceInfo
    {
        [DataMember(Order = 1)]
        public string EndpointAddress { get; set; }
        [DataMember(Order = 2)]
        public string ContractTypeName { get; set; }
        [DataMember(Order = 3)]
        public string Scope { get; set; }
    }
}
