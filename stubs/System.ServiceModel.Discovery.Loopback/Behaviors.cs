// Stand-in for System.ServiceModel.Discovery (.NET Framework): the behaviors that make a ServiceHost
// answer probes and announce itself. Every application endpoint of the host is discoverable; an
// EndpointDiscoveryBehavior adds its scopes. The host says Hello when it has opened and Bye when it closes.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace System.ServiceModel.Discovery
{
    public class EndpointDiscoveryBehavior : IEndpointBehavior
    {
        public Collection<Uri> Scopes { get; } = new Collection<Uri>();

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    public class ServiceDiscoveryBehavior : IServiceBehavior
    {
        private readonly List<WsDiscoveryUdp.Responder> _responders = new List<WsDiscoveryUdp.Responder>();
        private List<DiscoveryEndpoint> _discoveryEndpoints;

        public Collection<AnnouncementEndpoint> AnnouncementEndpoints { get; } = new Collection<AnnouncementEndpoint>();

        /// <summary>
        /// Runs first when the host opens: the discovery endpoints leave the description here, so the
        /// host builds no WCF listener for them.
        /// </summary>
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            if (_discoveryEndpoints != null)
                return;
            _discoveryEndpoints = serviceDescription.Endpoints.OfType<DiscoveryEndpoint>().ToList();
            foreach (var endpoint in _discoveryEndpoints)
                serviceDescription.Endpoints.Remove(endpoint);

            serviceHostBase.Opened += (sender, args) => OnOpened(serviceDescription);
            serviceHostBase.Closing += (sender, args) => OnClosing(serviceDescription);
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        private static List<EndpointDiscoveryMetadata> Discoverable(ServiceDescription serviceDescription)
        {
            return serviceDescription.Endpoints
                .Where(x => !x.IsSystemEndpoint && !(x is DiscoveryEndpoint))
                .Select(EndpointDiscoveryMetadata.FromServiceEndpoint)
                .ToList();
        }

        private void OnOpened(ServiceDescription serviceDescription)
        {
            var endpoints = Discoverable(serviceDescription);
            foreach (var discoveryEndpoint in _discoveryEndpoints.OfType<UdpDiscoveryEndpoint>())
                _responders.Add(new WsDiscoveryUdp.Responder(discoveryEndpoint.MulticastAddress, endpoints));
            foreach (var announcementEndpoint in AnnouncementEndpoints.OfType<UdpAnnouncementEndpoint>())
                WsDiscoveryUdp.Announce(announcementEndpoint.MulticastAddress, WsDiscoveryUdp.HelloAction, endpoints);
        }

        private void OnClosing(ServiceDescription serviceDescription)
        {
            foreach (var announcementEndpoint in AnnouncementEndpoints.OfType<UdpAnnouncementEndpoint>())
                WsDiscoveryUdp.Announce(announcementEndpoint.MulticastAddress, WsDiscoveryUdp.ByeAction, Discoverable(serviceDescription));
            foreach (var responder in _responders)
                responder.Dispose();
            _responders.Clear();
        }
    }

    public class DiscoveryClient : IDisposable
    {
        private readonly UdpDiscoveryEndpoint _endpoint;

        public DiscoveryClient(DiscoveryEndpoint discoveryEndpoint)
        {
            _endpoint = discoveryEndpoint as UdpDiscoveryEndpoint ?? throw new NotSupportedException("Only UdpDiscoveryEndpoint is supported.");
        }

        /// <summary>
        /// Sends one Probe and collects the matches that arrive within the criteria's Duration, or until
        /// MaxResults have arrived. Nothing found gives an empty response.
        /// </summary>
        public FindResponse Find(FindCriteria criteria) => WsDiscoveryUdp.Probe(_endpoint.MulticastAddress, criteria);

        public void Close()
        {
        }

        public void Dispose() => Close();
    }
}
