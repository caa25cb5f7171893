/*
 * Adds an endpoint discovery behavior scoped with ServiceAddresses.DiscoveryUri(), so discovery
 * probes filtered by that scope can match the endpoint.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;

namespace SYRATO.SELLEZO.Communication_
{
    public static class ServiceEndpointExtensions
    {
        public static void AddEndpointDiscovery(this ServiceEndpoint serviceEndpoint)
        {
            var endpointDiscoveryBehavior = new EndpointDiscoveryBehavior { Scopes = { ServiceAddresses.DiscoveryUri() } };
            serviceEndpoint.Behaviors.Add(endpointDiscoveryBehavior);
        }
    }
}
