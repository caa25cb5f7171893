/*
 * Builds the endpoint list handed out for a scope: seven fixed contract and address pairs, each
 * rewritten to point at the given server host.
 */
namespace SYRATO.SELLEZO.SharedComponents_
{
    using System.Collections.Generic;
    using System.Linq;
    using SYRATO.SELLEZO.Communication_;
    using SYRATO.SELLEZO.OperationContracts_.Shared;
    using SYRATO.SELLEZO.SharedContracts_.DataContracts;

    public class ServiceInfoCollector : IServiceInfoCollector
    {
        /// <summary>
        ///     HERE NEW SERVICE MUST BE ADDDED
        /// </summary>
        public List<ServiceInfo> Collect(string scope, string sellezoServerIp)
        {
            // A contract name can appear more than once with different base addresses; each pair
            // yields its own ServiceInfo, in this order.
            return new List<ServiceUri>
            {
                new ServiceUri("IAuthentication", ServiceAddresses.AuthenticationServiceHttpsUri),
                new ServiceUri("IAuthentication", ServiceAddresses.AuthenticationServiceTcpUri),
                new ServiceUri("IConnectionInfoServiceClient", ServiceAddresses.ConnectionInfoServiceClient),
                new ServiceUri("IConnectionInfoServiceClient", ServiceAddresses.ConnectionInfoServiceRestClient),
                new ServiceUri("IConnectionInfoServiceAdminClient", ServiceAddresses.ConnectionInfoServiceAdmin),
                new ServiceUri("IConnectionInfoServiceAdminClient", ServiceAddresses.ConnectionInfoServiceAdminRestClient),
                new ServiceUri("IFileSvc", ServiceAddresses.FileServiceTcpUri)
            }.Select(x =>
            {
                // Only the host changes, while scheme, port and path come from the base address;
                // host "srv01" and scope "A" give Scope "A" with an address on srv01.
                x.UriBuilder.Host = sellezoServerIp;
                return new ServiceInfo {Scope = scope, EndpointAddress = x.UriBuilder.ToString(), ContractTypeName = x.ContractTypeName};
            }).ToList();
        }
    }
}
