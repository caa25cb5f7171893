/*
 * Relays calls from client services to the one server service whose connection id the shared store
 * holds, and reports a client's disconnect to that server. Each hub method reads the server id
 * from the store at call time. It then invokes the handler of the same name on that single
 * connection through SignalR's dynamic client proxy. SendClient and SendClientStatus first check
 * that a server is registered and otherwise tell the calling client to restart; the other relays
 * send without that check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Microsoft.AspNet.SignalR;

namespace SYRATO.SELLEZO.SignalRComponents_.Hubs
{
    /// <summary>
    /// SignalR creates hub instances per call, so all lasting state lives in the injected store.
    /// </summary>
    public class ClientSvcToServerSvcHub : Hub
    {
        private readonly IConnectionIdToClientStore _connectionIdToClientStore;
        private readonly ILog _log = LogManager.GetLogger<ClientSvcToServerSvcHub>();

        public ClientSvcToServerSvcHub(IConnectionIdToClientStore connectionIdToClientStore)
        {
            _connectionIdToClientStore = connectionIdToClientStore;
        }

        /// <summary>
        /// Runs when SignalR sees the connection end; DisconnectClient does the cleanup for
        /// Context.ConnectionId.
        /// </summary>
        public override Task OnDisconnected(bool stopCalled)
        {
            DisconnectClient();

            return base.OnDisconnected(stopCalled);
        }

        public void DisconnectClient()
        {
            string serverSvcConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            // Only the caller's own connection is removed; ids never added as clients give removed
            // false, and no notice is sent.
            var tryRemoveClientByConnectionId = _connectionIdToClientStore.TryRemoveClientByConnectionId(Context.ConnectionId);

            if (tryRemoveClientByConnectionId.removed)
            {
                var machineName = tryRemoveClientByConnectionId.machineName;

                var clientWithStatus = new ClientWithStatus
                {
                    ClientStatus = ClientStatus.Disconnected,
                    MachineName = tryRemoveClientByConnectionId.machineName
                };

                // The server learns of the disconnect as a status change with
                // ClientStatus.Disconnected, the same message type that clients send through
                // SendClientStatus.
                Clients.Client(serverSvcConnectionId).SendClientStatus(clientWithStatus);

                _log.Info(m => m("Client {0} disconnected from Server.", machineName));
            }

            base.OnDisconnected(true);
        }

        public void SendClient(ClientDto client)
        {
            var serverSvcConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            _log.Trace(m => m("Client {0} ruft SendClient mit Connection ID: {1}.", client.MachineName, serverSvcConnectionId));

            // The field starts as an empty string, so until a server service registers, every call
            // here ends in a restart request.
            if (string.IsNullOrWhiteSpace(serverSvcConnectionId))
            {
                // Only the calling connection is told to restart, and nothing is forwarded.
                Clients.Client(Context.ConnectionId).RestartService();
                return;
            }

            Clients.Client(serverSvcConnectionId).SendClient(client);
        }

        public void SendClientRegAsmPossible(bool regAsmPossible, string machineName)
        {
            var invokingConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();
            // Sends without checking for a registered server, unlike SendClient.
            Clients.Client(invokingConnectionId).SendClientRegAsmPossible(regAsmPossible, machineName);
        }

        public void SendClientHeartbeat(string machineName)
        {
            var serverSvcConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            Clients.Client(serverSvcConnectionId).SendClientHeartbeat(machineName);
        }

        public void TaskEventRecordWritten(TaskEventRecordDto taskEventRecord)
        {
            var serverSvcConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            Clients.Client(serverSvcConnectionId).TaskEventRecordWritten(taskEventRecord);
        }

        public void BroadcastMessageToServer(string user, string message)
        {
            var serverSvcConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            Clients.Client(serverSvcConnectionId).BroadcastMessageToServer(user, message);
        }

        public void SendClientStatus(ClientWithStatus clientWithStatus)
        {
            var serverSvcConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            // This lookup only feeds the trace message; the status is forwarded whether or not the
            // machine is known.
            var tryGetConnectionIdByName = _connectionIdToClientStore.TryGetConnectionIdByName(clientWithStatus.MachineName);

            _log.Trace(m => m("Client {0} ruft SendClientStatus mit Connection ID: {1} zu {2}.", clientWithStatus.MachineName, serverSvcConnectionId, tryGetConnectionIdByName.connectionId));

            if (string.IsNullOrWhiteSpace(serverSvcConnectionId))
            {
                Clients.Client(Context.ConnectionId).RestartService();
                return;
            }

            Clients.Client(serverSvcConnectionId).SendClientStatus(clientWithStatus);
        }

        public void SendInstalledSyratoSoftwares(IEnumerable<SoftwareDto> softwareDtos, string machineName)
        {
            var invokingConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            Clients.Client(invokingConnectionId).SendInstalledSyratoSoftwares(softwareDtos, machineName);
        }

        public void SendAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo)
        {
            string invokingConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId();

            Clients.Client(invokingConnectionId).SendAdminUserUsageInfo(adminUserUsageInfo);
        }
    }
}
