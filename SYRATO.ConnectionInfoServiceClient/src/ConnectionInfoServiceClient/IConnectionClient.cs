/*
 * Extends IConnectionInfoService with members that read, save and remove a stored endpoint address
 * for the connection service, clear a cached connection list, and enumerate discovered services.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using SYRATO.ConnectionManager.Contracts.SharedContracts;

namespace SYRATO.ConnectionInfoServiceClient
{
    /// <summary>
    /// Schnittstelle des ConnectionManager-Client
    /// </summary>
    public interface IConnectionClient : IConnectionInfoService
    {
        EndpointAddress GetConnectionServiceAddressFromAppConfig() ;
        void SaveConnectionServiceAddressToAppConfig(EndpointAddress endpointAddress) ;
        void RemoveConnectionServiceAddressSetting() ;
        void ClearConnectionInfoCache();

        /// <summary>
        /// Yields WS-Discovery metadata, whose entries each carry an endpoint address.
        /// </summary>
        IEnumerable<EndpointDiscoveryMetadata> FindAllConnectionInfoServices();
    }
}
