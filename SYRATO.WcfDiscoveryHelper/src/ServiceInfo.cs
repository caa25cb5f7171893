/*
 * Plain record of one discovered service: its endpoint address, contract type name and scope.
 */
namespace SYRATO.WcfDiscoveryHelper
{
    public class ServiceInfo
    {
        public string EndpointAddress { get; set; }
        public string ContractTypeName { get; set; }
        public string Scope { get; set; }
    }
}
