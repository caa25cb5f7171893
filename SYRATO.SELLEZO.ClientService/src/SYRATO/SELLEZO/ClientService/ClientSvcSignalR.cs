using Common.Logging;
using Microsoft.AspNet.SignalR.Client;
using SYRATO.SELLEZO.ClientComponents_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cassia;

namespace SYRATO.SELLEZO.ClientService
{
    using Server = SYRATO.SELLEZO.SharedContracts_.DataContracts.Server;

    /// <summary>
    /// Verbindung des ClientService zum ServerService: über SignalR (ServerSvcToClientSvcHub und
    /// ClientSvcToServerSvcHub auf einer Verbindung), sonst über WCF (IClientSvcToServerSvc; der
    /// Server ruft den Client dann über IServerSvcToClientSvc auf dessen TCP-Endpunkt).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ClientSvcSignalR : IClientSvcSignalR, IServerSvcToClientSvc
    {
        private readonly ILog _log = LogManager.GetLogger<ClientSvcSignalR>();
        private readonly IClientInformationBuilder _clientInformationBuilder;
        private readonly ISoftwareBuilder _softwareBuilder;
        private readonly ITaskScheduler _taskScheduler;
        private readonly IWindowsAccount _windowsAccount;
        private readonly string _machineName = Dns.GetHostName();

        private HubConnection _hubConnection;
        private IHubProxy _serverSvcToClientSvcProxy;
        private IHubProxy _clientSvcToServerSvcProxy;
        private ServiceHost _endpointsServiceHost;
        private string _serverHost;
        private bool _disconnecting;
        private int _heartbeatPending;
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> _cancelledTasks = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
        private ClientStatus _status = ClientStatus.Online;

        /// <summary>Wartezeit, bevor der Client einen Heartbeat des Servers beantwortet.</summary>
        internal static TimeSpan HeartbeatDelay = TimeSpan.FromSeconds(30);

        /// <summary>Programm, das einen Neustart oder das Herunterfahren des Rechners ausführt.</summary>
        internal static string ShutdownCommand = "shutdown.exe";

        /// <summary>Ordner, in den die Setups vom Server geladen werden.</summary>
        internal static string SetupDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "SYRATO SELLEZO");

        public ClientSvcSignalR(IClientInformationBuilder clientInformationBuilder, ISoftwareBuilder softwareBuilder,
            ITaskScheduler taskScheduler, IWindowsAccount windowsAccount)
        {
            _clientInformationBuilder = clientInformationBuilder;
            _softwareBuilder = softwareBuilder;
            _taskScheduler = taskScheduler;
            _windowsAccount = windowsAccount;
            _taskScheduler.OnTaskEventRecordWritten += TaskEventRecordWritten;
        }

        public bool UseWcf { get; private set; }

        #region Verbindung

        /// <summary>
        /// Verbindet sich per SignalR mit dem Server; gelingt das nicht, meldet sich der Client per
        /// WCF an. Scheitert auch das, endet die Aufgabe mit dem Fehler.
        /// </summary>
        public async Task InitServerSvcToClientSvcProxy()
        {
            try
            {
                await ConnectSignalR();
                UseWcf = false;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("Keine SignalR-Verbindung zum Server, die Verbindung wird über WCF aufgebaut."), ex);
                UseWcf = true;
                ExecuteOnServer(x => x.Connect(_machineName, ClientStatus.Online));
            }

            SendClientInfo();
        }

        private async Task ConnectSignalR()
        {
            var serverUri = new UriBuilder(ServiceAddresses.SignalRServerUri) { Host = GetServerAddressHost() }.Uri;

            _hubConnection = new HubConnection(serverUri.ToString())
            {
                TransportConnectTimeout = TimeSpan.FromMinutes(2),
                DeadlockErrorTimeout = TimeSpan.FromMinutes(2)
            };
            _hubConnection.Closed += ConnectionClosed;
            _hubConnection.Error += ex => _log.Warn(m => m("SignalR meldet einen Fehler: {0}", ex.Message), ex);
            _hubConnection.StateChanged += x => _log.Debug(m => m("SignalR-Verbindung: {0} -> {1}", x.OldState, x.NewState));

            // Beide Proxies und ihre Handler müssen vor Start stehen.
            _serverSvcToClientSvcProxy = _hubConnection.CreateHubProxy("ServerSvcToClientSvcHub");
            _clientSvcToServerSvcProxy = _hubConnection.CreateHubProxy("ClientSvcToServerSvcHub");
            InitProxyEvents();

            ServicePointManager.ServerCertificateValidationCallback -= ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallback;

            _log.Info(m => m("Baue Verbindung zum SignalR-Server {0} auf ...", serverUri));
            // Bis der Start gelungen ist, löst ein Closed keinen neuen Versuch aus.
            _disconnecting = true;
            await _hubConnection.Start();
            _disconnecting = false;

            await _serverSvcToClientSvcProxy.Invoke("RegisterClient", _machineName);
            _log.Info(m => m("Verbindungsaufbau zum SignalR-Server abgeschlossen."));
        }

        private static bool ServerCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void InitProxyEvents()
        {
            var s = _serverSvcToClientSvcProxy;
            s.On<FileInformationDto>("Install", x => Task.Run(() => Install(x)));
            s.On<FileInformationDto>("InstallClientsWithLogOff", x => Task.Run(() => InstallClientsWithLogOff(x)));
            // Die Antwort auf GetStatus geht über denselben Hub (SendStatus) an den Server zurück.
            s.On("GetStatus", () => Invoke(_serverSvcToClientSvcProxy, "SendStatus", new ClientWithStatus { MachineName = _machineName, ClientStatus = _status }));
            s.On("GetUserSessions", () => Invoke(_serverSvcToClientSvcProxy, "NotifyUserSessions", GetUserSessions().ToList()));
            s.On("LogOffUsers", () => Invoke(_serverSvcToClientSvcProxy, "NotifyLogOffUsers", LogOffUsers().ToList()));
            s.On<string>("ShowLogOffWarning", ShowLogOffWarning);
            // SendClientInfo kommt an alle ohne und an einen Client mit dem Rechnernamen.
            s.Subscribe("SendClientInfo").Received += _ => SendClientInfo();
            s.On<string>("SendClientRegAsmPossible", m => Invoke(_clientSvcToServerSvcProxy, "SendClientRegAsmPossible", _clientInformationBuilder.RegAsmPossible(), _machineName));
            s.On<string>("SendClientHeartbeat", _ => SendHeartbeat());
            s.On<string, string>("BroadcastMessageToClient", BroadcastMessageToClient);
            s.On("BroadcastServerShutdown", BroadcastServerShutdown);
            s.On("Restart", Restart);
            s.On("Shutdown", Shutdown);
            s.On("CancelTasks", CancelTasks);
            s.On("StartVncServer", StartVncServer);
            s.On<string>("ChangeServerAddress", ChangeServerAddress);
            s.On("RestartService", () => Invoke(_serverSvcToClientSvcProxy, "NotifyRestartService", RestartService()));
            // Ohne angemeldeten ServerService schickt der Hub dem Client RestartService.
            _clientSvcToServerSvcProxy.On("RestartService", () => Invoke(_serverSvcToClientSvcProxy, "NotifyRestartService", RestartService()));
        }

        private void ConnectionClosed()
        {
            if (_disconnecting)
            {
                return;
            }

            _log.Warn(m => m("Die Verbindung zum SignalR-Server wurde getrennt, neuer Versuch in 30 Sekunden."));
            Task.Delay(TimeSpan.FromSeconds(30)).ContinueWith(_ => ReconnectToServer().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    ConnectionClosed();
                }
                else
                {
                    SendClientInfo();
                }
            }));
        }

        public void DisconnectSignalR()
        {
            _disconnecting = true;
            if (UseWcf)
            {
                ExecuteOnServer(x => x.Disconnect(_machineName));
            }
            else if (_hubConnection != null)
            {
                Invoke(_clientSvcToServerSvcProxy, "DisconnectClient");
                _hubConnection.Stop();
            }

            // Der Endpunktdienst endet mit dem Dienst.
            _endpointsServiceHost?.Close();
        }

        public async Task ReconnectToServer()
        {
            _disconnecting = true;
            _hubConnection?.Stop();
            _serverHost = null;
            await InitServerSvcToClientSvcProxy();
        }

        /// <summary>
        /// Host der Serveradresse aus der SYRATO.config (SELLEZO_ServerAddress), sonst des per
        /// Discovery gefundenen ServerService.
        /// </summary>
        public string GetServerAddressHost()
        {
            if (_serverHost == null)
            {
                using var factory = ChannelFactoryBuilder.GetTcpFactoryWithoutRetry<IClientSvcToServerSvc>();
                _serverHost = factory.Endpoint.Address.Uri.Host;
            }

            return _serverHost;
        }

        public string GetScope()
        {
            return ServiceAddresses.DiscoveryUri().ToString();
        }

        public List<Server> GetScopeServers()
        {
            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            var findCriteria = new FindCriteria(typeof(IClientSvcToServerSvc)) { Duration = TimeSpan.FromSeconds(3) };
            findCriteria.Scopes.Add(ServiceAddresses.DiscoveryUri());
            return discoveryClient.Find(findCriteria).Endpoints.Select(x => new Server()).ToList();
        }

        /// <summary>
        /// Ruft die Hub-Methode, die die Anfrage nennt; die Antwort (oder der Fehler) steht in
        /// StoreServiceResponse.
        /// </summary>
        public dynamic CallHubMethod<TResponse, TArgument>(object request, TArgument argument)
        {
            dynamic result = new ExpandoObject();
            var storeServiceRequest = (StoreServiceRequest)request;
            try
            {
                result.StoreServiceResponse = _serverSvcToClientSvcProxy
                    .Invoke<TResponse>(storeServiceRequest.MethodName, storeServiceRequest, argument).Result;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("Hub-Methode {0} konnte nicht aufgerufen werden.", storeServiceRequest.MethodName), ex);
                result.StoreServiceResponse = new StoreServiceResponseError { ErrorMessage = ex.GetBaseException().Message };
            }

            return result;
        }

        public void OpenEndpointsClientService(IEndpointsClientService endpointsClientService)
        {
            _endpointsServiceHost = new ServiceHost(endpointsClientService, ServiceAddresses.EndpointsServicePipeBase);
            _endpointsServiceHost.AddServiceEndpoint(typeof(IEndpointsClientService), BindingFactory.CreateNetNamedPipeBinding(), ServiceAddresses.EndpointsServicePipeUri);
            _endpointsServiceHost.Open();
            _log.Debug(m => m("EndpointsClientService: {0}", ServiceAddresses.EndpointsServicePipeUri));
        }

        #endregion

        #region An den Server

        public void SendClientInfo()
        {
            try
            {
                var client = _clientInformationBuilder.GetClient();
                client.Status = _status;
                var syratoSoftware = _softwareBuilder.GetSyratoSoftware().Cast<SoftwareDto>().ToList();
                var adminAccountTasks = _taskScheduler.GetTasksUsingSellezoAdminAccount();

                SendToServer("SendClient", x => x.SendClient(client), client);
                SendToServer("SendInstalledSyratoSoftwares", x => x.SendInstalledSyratoSoftwares(syratoSoftware, _machineName), syratoSoftware, _machineName);
                if (adminAccountTasks.Any())
                {
                    var info = new AdminUserUsageInfo { MachineName = _machineName, UserName = _windowsAccount.UserName, Date = DateTime.Now };
                    SendToServer("SendAdminUserUsageInfo", x => x.SendAdminUserUsageInfo(info), info);
                }
                SendStatus(_status);
            }
            catch (Exception ex)
            {
                _log.Error(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", nameof(SendClientInfo)), ex);
            }
        }

        private void SendStatus(ClientStatus status, string process = null)
        {
            // Nach dem Ergebnis einer Installation ist der Client wieder bereit (Online).
            _status = status == ClientStatus.Installing ? status : ClientStatus.Online;
            var clientWithStatus = new ClientWithStatus { MachineName = _machineName, ClientStatus = status, Process = process };
            SendToServer("SendClientStatus", x => x.SendClientStatus(clientWithStatus), clientWithStatus);
        }

        /// <summary>
        /// Der Server beantwortet jeden Heartbeat mit dem nächsten; der Client antwortet verzögert und
        /// hält höchstens eine Antwort zurück.
        /// </summary>
        private void SendHeartbeat()
        {
            if (Interlocked.Exchange(ref _heartbeatPending, 1) == 1)
            {
                return;
            }

            Task.Delay(HeartbeatDelay).ContinueWith(_ =>
            {
                Interlocked.Exchange(ref _heartbeatPending, 0);
                Invoke(_clientSvcToServerSvcProxy, "SendClientHeartbeat", _machineName);
            });
        }

        private void SendToServer(string hubMethod, Action<IClientSvcToServerSvc> wcfCall, params object[] args)
        {
            if (UseWcf)
            {
                ExecuteOnServer(wcfCall);
            }
            else
            {
                Invoke(_clientSvcToServerSvcProxy, hubMethod, args);
            }
        }

        private void ExecuteOnServer(Action<IClientSvcToServerSvc> call)
        {
            var factory = ChannelFactoryBuilder.GetTcpFactory<IClientSvcToServerSvc>();
            var channel = factory.CreateChannel();
            try
            {
                call(channel);
                ((ICommunicationObject)channel).Close();
            }
            catch
            {
                ((ICommunicationObject)channel).Abort();
                throw;
            }
        }

        private void Invoke(IHubProxy proxy, string method, params object[] args)
        {
            proxy.Invoke(method, args).ContinueWith(t =>
                _log.Warn(m => m("Hub-Methode {0} konnte nicht aufgerufen werden.", method), t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void TaskEventRecordWritten(object sender, TaskEventRecordWrittenEventArgs args)
        {
            if (args.EventException != null)
            {
                _log.Warn(m => m("Fehler beim Lesen des Ereignisses von {0}", args.Taskname), args.EventException);
                return;
            }

            var xml = args.EventRecord.ToXml();
            var taskEventRecord = new TaskEventRecordDto
            {
                Id = Guid.NewGuid(),
                MachineName = _machineName,
                TaskName = args.Taskname,
                TimeStamp = args.EventRecord.TimeCreated ?? DateTime.Now,
                Xml = xml
            };
            SendToServer("TaskEventRecordWritten", x => x.TaskEventRecordWritten(taskEventRecord), taskEventRecord);

            // 201 Aktion beendet (ResultCode), 202/203 Aktion fehlgeschlagen, 111 Task beendet (abgebrochen;
            // das folgende 201 des beendeten Prozesses meldet dann nichts mehr).
            var status = args.EventRecord.Id switch
            {
                111 when _cancelledTasks.TryAdd(args.Taskname, true) => ClientStatus.Cancelled,
                201 when _cancelledTasks.TryRemove(args.Taskname, out _) => (ClientStatus?)null,
                201 when GetEventData(xml, "ResultCode") == "0" => ClientStatus.Updated,
                201 or 202 or 203 => ClientStatus.UpdateFailed,
                _ => (ClientStatus?)null
            };
            if (status != null)
            {
                _taskScheduler.SaveTasksToWatch();
                SendStatus(status.Value, args.FileInfo?.FileName);
            }
        }

        private static string GetEventData(string xml, string name)
        {
            return XDocument.Parse(xml).Descendants().FirstOrDefault(x => x.Name.LocalName == "Data" && (string)x.Attribute("Name") == name)?.Value;
        }

        #endregion

        #region Vom Server

        public void Install(FileInformationDto fileInformation)
        {
            try
            {
                _log.Info(m => m("Installation von {0} wird vorbereitet.", fileInformation.FileName));
                SendStatus(ClientStatus.Installing, fileInformation.FileName);

                var filePath = DownloadSetup(fileInformation);
                var password = _windowsAccount.CreateOrUpdateAccount();
                var created = _taskScheduler.CreateScheduledTask(new TaskSchedulerParams
                {
                    FileInfo = fileInformation,
                    FilePath = filePath,
                    User = _windowsAccount.UserName,
                    Password = password
                });
                _taskScheduler.SaveTasksToWatch();

                if (!created)
                {
                    SendStatus(ClientStatus.InstallationFailed, fileInformation.FileName);
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m("Die Installation von {0} ist fehlgeschlagen.", fileInformation?.FileName), ex);
                SendStatus(ClientStatus.InstallationFailed, fileInformation?.FileName);
            }
        }

        /// <summary>
        /// Lädt das Setup über den FileSvc des Servers (ein Kanal je Aufruf) und prüft Größe und
        /// SHA-256 gegen die Dateiinformation.
        /// </summary>
        private string DownloadSetup(FileInformationDto fileInformation)
        {
            Directory.CreateDirectory(SetupDirectory);
            var filePath = Path.GetFullPath(Path.Combine(SetupDirectory, Path.GetFileName(fileInformation.FileName)));
            var fileSvcUri = new UriBuilder(ServiceAddresses.FileServiceTcpUri) { Host = GetServerAddressHost() }.Uri;
            var factory = ChannelFactoryBuilder.GetTcpStreamingFactory<IFileSvc>(fileSvcUri);
            var channel = factory.CreateChannel();
            try
            {
                using (var stream = channel.Download(fileInformation.Id))
                using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(file);
                }
                ((ICommunicationObject)channel).Close();
            }
            catch
            {
                ((ICommunicationObject)channel).Abort();
                throw;
            }

            using (var file = File.OpenRead(filePath))
            using (var sha256 = SHA256.Create())
            {
                if (fileInformation.Sha256Hash != null && !sha256.ComputeHash(file).SequenceEqual(fileInformation.Sha256Hash))
                {
                    throw new InvalidDataException($"Das Setup {fileInformation.FileName} wurde nicht vollständig übertragen (SHA-256 weicht ab).");
                }
            }

            return filePath;
        }

        public void InstallClientsWithLogOff(FileInformationDto fileInformation)
        {
            LogOffUsers();
            Install(fileInformation);
        }

        public ClientStatus GetStatus()
        {
            return _status;
        }

        public IEnumerable<UserAccountWithConnectionState> GetUserSessions()
        {
            try
            {
                using var server = new TerminalServicesManager().GetLocalServer();
                server.Open();
                return server.GetSessions()
                    .Where(x => x.UserAccount != null)
                    .Select(x => new UserAccountWithConnectionState { UserAccount = x.UserAccount.Value, ConnectionState = x.ConnectionState.ToString() })
                    .ToList();
            }
            catch (Exception ex)
            {
                _log.Error(m => m("Die Benutzersitzungen konnten nicht ermittelt werden."), ex);
                return new List<UserAccountWithConnectionState>();
            }
        }

        public IEnumerable<UserAccountWithConnectionState> LogOffUsers()
        {
            var loggedOff = new List<UserAccountWithConnectionState>();
            try
            {
                using var server = new TerminalServicesManager().GetLocalServer();
                server.Open();
                foreach (var session in server.GetSessions().Where(x => x.UserAccount != null))
                {
                    _log.Info(m => m("Benutzer {0} wird abgemeldet.", session.UserAccount));
                    session.Logoff();
                    loggedOff.Add(new UserAccountWithConnectionState { UserAccount = session.UserAccount.Value, ConnectionState = session.ConnectionState.ToString() });
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m("Die Benutzer konnten nicht abgemeldet werden."), ex);
            }

            return loggedOff;
        }

        /// <summary>
        /// Kündigt den angemeldeten Benutzern die Abmeldung für die Updates an (msg, 2 Minuten).
        /// </summary>
        public void ShowLogOffWarning(string mailSentTo)
        {
            var text = "Für Ihren Computer stehen SYRATO Updates an. Sie werden in 2 Minuten abgemeldet, bitte speichern Sie Ihre Arbeit. " + mailSentTo;
            RunCommand("msg", "* /TIME:120 \"" + text.Replace("\"", "'") + "\"");
        }

        public void Restart()
        {
            _log.Info(m => m("Der Rechner wird neu gestartet."));
            RunCommand(ShutdownCommand, "/r /f /t 0");
        }

        public void Shutdown()
        {
            _log.Info(m => m("Der Rechner wird heruntergefahren."));
            RunCommand(ShutdownCommand, "/s /f /t 0");
        }

        public void StartVncServer()
        {
            try
            {
                // Die Regelgruppe der VNC-Freigabe wird für die aktiven Profile eingeschaltet.
                var policy = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2", true));
                policy.EnableRuleGroup(policy.CurrentProfileTypes, "VNC", true);
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("Die Firewall-Regeln für VNC konnten nicht aktiviert werden."), ex);
            }

            RunCommand(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VNC", "winvnc.exe"), "-run");
        }

        public void ChangeServerAddress(string address)
        {
            _log.Info(m => m("Neue Serveradresse: {0}", address));
            ServiceAddresses.SetServerAddress(address);
            Task.Run(() => ReconnectToServer()).ContinueWith(t =>
                _log.Error(m => m("Keine Verbindung zur neuen Serveradresse {0}.", address), t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Startet den Windows-Dienst neu (net stop/start in einer eigenen cmd-Instanz).
        /// </summary>
        public bool RestartService()
        {
            return RunCommand("cmd", "/C net stop \"SYRATO SELLEZO Client\"&net start \"SYRATO SELLEZO Client\"");
        }

        public void CancelTasks()
        {
            try
            {
                _taskScheduler.CancelTasks();
            }
            catch (Exception ex)
            {
                _log.Error(m => m("Die Installationstasks konnten nicht abgebrochen werden."), ex);
            }
        }

        public void BroadcastMessageToClient(string user, string message)
        {
            _log.Info(m => m("Nachricht von {0}: {1}", user, message));
            RunCommand("msg", "* \"" + (user + ": " + message).Replace("\"", "'") + "\"");
        }

        public void BroadcastServerShutdown()
        {
            _log.Warn(m => m("Der SELLEZO Server wird heruntergefahren."));
        }

        public bool TestConnectionToClient()
        {
            return true;
        }

        private bool RunCommand(string fileName, string arguments)
        {
            try
            {
                Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, CreateNoWindow = true });
                return true;
            }
            catch (Exception ex)
            {
                _log.Error(m => m("{0} {1} konnte nicht ausgeführt werden.", fileName, arguments), ex);
                return false;
            }
        }

        #endregion
    }
}
