using System.Collections.Generic;
using System.Threading.Tasks;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Client
{
    using Server = SYRATO.SELLEZO.SharedContracts_.DataContracts.Server;

    /// <summary>
    /// The ClientService's SignalR connection to the ServerService.
    /// </summary>
    public interface IClientSvcSignalR
    {
        bool UseWcf { get; }

        Task InitServerSvcToClientSvcProxy();

        void DisconnectSignalR();

        Task ReconnectToServer();

        void SendClientInfo();

        void OpenEndpointsClientService(IEndpointsClientService endpointsClientService);

        string GetServerAddressHost();

        string GetScope();

        List<Server> GetScopeServers();

        /// <summary>
        /// Calls a method of the server hub; the answer carries the hub's StoreServiceResponse.
        /// </summary>
        dynamic CallHubMethod<TResponse, TArgument>(object request, TArgument argument);
    }
}
