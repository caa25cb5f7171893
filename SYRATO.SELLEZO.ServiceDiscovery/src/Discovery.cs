/*
 * Probes the network for WCF services over UDP discovery and flattens each found endpoint into
 * ServiceInfo rows of address, contract name and scope. A successful probe is stored in a field
 * that GetCachedWcfServicesInfo returns afterwards without probing again. A failed probe returns
 * an empty list and leaves the cache unset, so the next cached call probes again.
 */
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Discovery;

namespace SYRATO.SELLEZO.ServiceDiscovery_
{
    public class Discovery : IDiscovery
    {
        /// <summary>
        /// Stays null until a probe succeeds.
        /// </summary>
        private IEnumerable<ServiceInfo> _serviceInfos;

        /// <summary>
        /// A cached list is returned whatever waitTime is passed.
        /// </summary>
        public IEnumerable<ServiceInfo> GetCachedWcfServicesInfo(int waitTime)
        {
            if (_serviceInfos == null)
                return GetWcfServicesInfo(waitTime);

            return _serviceInfos;
        }

        public IEnumerable<ServiceInfo> GetWcfServicesInfo(int waitTime)
        {
            DiscoveryClient discoveryClient = null;
            try
            {
                FindCriteria findCriteria = new FindCriteria
                {
                    Duration = TimeSpan.FromSeconds(waitTime)
                };

                discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
                // Blocks for the full waitTime seconds, so 5 means a five-second wait.
                FindResponse findResponse = discoveryClient.Find(findCriteria);

                // Endpoints with at most one contract name and one scope give one row each, with
                // null for a missing value.
                List<ServiceInfo> serviceInfos = findResponse.Endpoints
                    .Where(x => x.ContractTypeNames.Count <= 1 && x.Scopes.Count <= 1)
                    .Select(x => new ServiceInfo
                    {
                        EndpointAddress = x.Address.ToString(),
                        ContractTypeName = x.ContractTypeNames.FirstOrDefault()?.ToString(),
                        Scope = x.Scopes.FirstOrDefault()?.ToString()
                    })
                    .ToList();

                // An endpoint with two scopes gives two rows, both carrying its first contract
                // name.
                serviceInfos.AddRange(findResponse.Endpoints
                    .Where(x => x.Scopes.Count > 1)
                    .SelectMany(x => x.Scopes, (p, c) => new ServiceInfo
                    {
                        Scope = c.ToString(),
                        EndpointAddress = p.Address.ToString(),
                        ContractTypeName = p.ContractTypeNames.FirstOrDefault()?.ToString()
                    }));

                // The same for several contract names, each paired with the endpoint's first
                // scope.
                serviceInfos.AddRange(findResponse.Endpoints
                    .Where(x => x.ContractTypeNames.Count > 1)
                    .SelectMany(x => x.ContractTypeNames, (p, c) => new ServiceInfo
                    {
                        Scope = p.Scopes.FirstOrDefault()?.ToString(),
                        EndpointAddress = p.Address.ToString(),
                        ContractTypeName = c.ToString()
                    }));

                _serviceInfos = serviceInfos;
                return serviceInfos;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                discoveryClient?.Close();
            }

            return new List<ServiceInfo>();
        }
    }
}
