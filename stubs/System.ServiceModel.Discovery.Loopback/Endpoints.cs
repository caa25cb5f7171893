// Stand-in for System.ServiceModel.Discovery (.NET Framework): the discovery and announcement endpoints.
// They only mark a host as discoverable / announcing; ServiceDiscoveryBehavior takes them out of the
// host's description before the host builds its listeners and does the UDP work itself (WsDiscoveryUdp).
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;

namespace System.ServiceModel.Discovery
{
    [ServiceContract(Name = "TargetService", Namespace = WsDiscoveryUdp.DiscoveryNamespace)]
    internal interface ITargetService
    {
        [OperationContract(IsOneWay = true)]
        void Probe(Message message);
    }

    public class DiscoveryEndpoint : ServiceEndpoint
    {
        // Mono's ServiceHostBase.AddServiceEndpoint(ServiceEndpoint) accepts a contract the service does
        // not implement only for a binding in the metadata-exchange namespace. The binding is never opened.
        private const string MexBindingNamespace = "http://schemas.microsoft.com/ws/2005/02/mex/bindings";

        public DiscoveryEndpoint()
            : base(ContractDescription.GetContract(typeof(ITargetService)),
                new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8), new HttpTransportBindingElement()) { Namespace = MexBindingNamespace },
                new EndpointAddress(WsDiscoveryUdp.DiscoveryUrn))
        {
            IsSystemEndpoint = true;
        }
    }

    public class UdpDiscoveryEndpoint : DiscoveryEndpoint
    {
        public Uri MulticastAddress { get; set; } = WsDiscoveryUdp.DefaultMulticastAddress;
    }

    public class AnnouncementEndpoint : DiscoveryEndpoint
    {
    }

    public class UdpAnnouncementEndpoint : AnnouncementEndpoint
    {
        public Uri MulticastAddress { get; set; } = WsDiscoveryUdp.DefaultMulticastAddress;
    }
}
