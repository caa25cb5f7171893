using System;
using System.ServiceModel;
using Common.Logging;
using Microsoft.AspNet.SignalR;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Hubs;

namespace SYRATO.SELLEZO.ServerApp_.EventBroker
{
    /// <summary>
    /// Hosts the endpoint on which the ServerService reports to the web app
    /// (ServiceAddresses.ServerAppPipeUri, IServerSvcToServerApp) and passes each event of
    /// ServerAppSvc on to the browsers through the ManagementServiceHub.
    /// </summary>
    public static class ServerEventBroker
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServerEventBroker));
        private static readonly object Locker = new object();
        private static ServiceHost _serviceHost;

        public static ServerAppSvc ServerAppSvc { get; private set; }

        public static void Start()
        {
            lock (Locker)
            {
                if (_serviceHost != null)
                {
                    return;
                }

                ServerAppSvc = new ServerAppSvc();
                Subscribe(ServerAppSvc);

                try
                {
                    var host = new ServiceHost(ServerAppSvc, ServiceAddresses.ServerAppPipeBase);
                    host.AddServiceEndpoint(typeof(IServerSvcToServerApp), BindingFactory.CreateNetNamedPipeBinding(), "pipe");
                    host.Open();
                    _serviceHost = host;
                    Log.Info(m => m("Endpunkt für Benachrichtigungen des SELLEZO Dienstes geöffnet: {0}", ServiceAddresses.ServerAppPipeUri));
                }
                catch (Exception e)
                {
                    // The site works without live updates; the pages then show what they load.
                    Log.Error(m => m("Endpunkt für Benachrichtigungen des SELLEZO Dienstes konnte nicht geöffnet werden: {0}", e.Message), e);
                }
            }
        }

        private static void Subscribe(ServerAppSvc svc)
        {
            svc.OnClientStatusChanged += (s, e) => Clients.All.clientStatusChanged(e.MachineName, e.Process, e.ClientStatus);
            svc.OnClientDataUpdated += (s, e) => Clients.All.clientDataUpdated(e.MachineName);
            svc.OnTaskEventRecordWritten += (s, e) => Clients.All.taskEventRecordWritten(e.MachineName);
            svc.OnClientUserSessionsReceived += (s, e) => Clients.All.userSessionsUpdated(e.MachineName, e.UserAccountWithConnectionStates);
            svc.OnServiceRestartResultReceived += (s, e) => Clients.All.serviceRestartResult(e.MachineName, e.ServiceRestartResult);
            svc.OnClientUpdated += (s, e) => Clients.All.clientUpdated(e.ClientExtendedDto);
            svc.OnClientRegAsmPossibleStatusReceived += (s, e) => Clients.All.clientRegAsmPossible(e.MachineName, e.RegAsmPossible);
            svc.OnClientSoftwareReceived += (s, e) => Clients.All.clientSoftwareReceived(e.MachineName, e.SoftwareDtos);
            svc.OnAdminUserUsageInfoReceived += (s, e) => Clients.All.adminUserUsageInfo(e.AdminUserUsageInfo);
            svc.OnSendClientHeartbeatReceived += (s, e) => Clients.All.clientHeartbeat(e.MachineName);
            svc.OnMessageReceived += (s, e) => Clients.All.messageReceived(e.User, e.Message);
        }

        private static dynamic Clients =>
            GlobalHost.ConnectionManager.GetHubContext<ManagementServiceHub>().Clients;
    }
}
