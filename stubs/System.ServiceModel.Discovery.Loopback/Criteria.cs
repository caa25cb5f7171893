// Stand-in for System.ServiceModel.Discovery (.NET Framework): what a probe asks for and what it finds.
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel.Description;
using System.Xml;

namespace System.ServiceModel.Discovery
{
    public class FindCriteria
    {
        public FindCriteria()
        {
        }

        public FindCriteria(Type contractType)
        {
            ContractTypeNames.Add(EndpointDiscoveryMetadata.ContractName(ContractDescription.GetContract(contractType)));
        }

        public Collection<XmlQualifiedName> ContractTypeNames { get; } = new Collection<XmlQualifiedName>();

        public Collection<Uri> Scopes { get; } = new Collection<Uri>();

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(20);

        public int MaxResults { get; set; } = int.MaxValue;

        /// <summary>
        /// Every asked contract must be offered, and every asked scope must be a prefix (by whole path
        /// segments, scheme and host without case) of one of the endpoint's scopes (WS-Discovery rfc3986 rule).
        /// </summary>
        public bool IsMatch(EndpointDiscoveryMetadata endpoint)
        {
            return ContractTypeNames.All(endpoint.ContractTypeNames.Contains)
                   && Scopes.All(scope => endpoint.Scopes.Any(offered => ScopeMatches(scope, offered)));
        }

        private static bool ScopeMatches(Uri asked, Uri offered)
        {
            if (!string.Equals(asked.Scheme, offered.Scheme, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(asked.Authority, offered.Authority, StringComparison.OrdinalIgnoreCase))
                return false;
            var askedSegments = asked.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var offeredSegments = offered.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return askedSegments.Length <= offeredSegments.Length && askedSegments.SequenceEqual(offeredSegments.Take(askedSegments.Length));
        }
    }

    public class EndpointDiscoveryMetadata
    {
        public EndpointAddress Address { get; set; }

        public Collection<XmlQualifiedName> ContractTypeNames { get; } = new Collection<XmlQualifiedName>();

        public Collection<Uri> Scopes { get; } = new Collection<Uri>();

        public Collection<Uri> ListenUris { get; } = new Collection<Uri>();

        internal static XmlQualifiedName ContractName(ContractDescription contract) => new XmlQualifiedName(contract.Name, contract.Namespace);

        /// <summary>
        /// What a host offers for one of its endpoints: its address, its contract and the scopes of its
        /// EndpointDiscoveryBehavior (none when the endpoint has no such behavior).
        /// </summary>
        internal static EndpointDiscoveryMetadata FromServiceEndpoint(ServiceEndpoint endpoint)
        {
            var metadata = new EndpointDiscoveryMetadata { Address = endpoint.Address };
            metadata.ContractTypeNames.Add(ContractName(endpoint.Contract));
            metadata.ListenUris.Add(endpoint.ListenUri ?? endpoint.Address.Uri);
            var behavior = endpoint.Behaviors.Find<EndpointDiscoveryBehavior>();
            if (behavior != null)
            {
                foreach (var scope in behavior.Scopes)
                    metadata.Scopes.Add(scope);
            }

            return metadata;
        }
    }

    public class FindResponse
    {
        public Collection<EndpointDiscoveryMetadata> Endpoints { get; } = new Collection<EndpointDiscoveryMetadata>();
    }
}
