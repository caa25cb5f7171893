using Common.Logging;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SimpleInjector;
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;

namespace SYRATO.SELLEZO.ClientService
{
    /// <summary>
    /// Hosted by BasicServiceStarter; Start only schedules background work and returns, so
    /// connection failures surface later and end the process from a continuation.
    /// </summary>
    class ClientHostSvc : IService
    {
        private readonly ILog _log;
        private IClientSvcSignalR _clientSvcSignalR;
        private Container _container;

        public ClientHostSvc()
        {
            _log = LogManager.GetLogger<ClientHostSvc>();

        }

        private ServiceHost _serviceHost;

        public void Start()
        {
            try
            {

                var serviceVersion = Assembly.GetExecutingAssembly().GetName().Version;
                _log.Info(m => m("Sellezo-Serviceversion: {0}", serviceVersion));


                _log.Trace(m => m("SimpleInjector Container wird erstellt."));

                _container = new Container();

                //Module laden

                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // Modules must be loaded before any GetInstance call, because the first resolution
                // locks the SimpleInjector container against further registrations.
                ModuleLoade.LoadModules(_container, baseDirectory, "SYRATO.SELLEZO.*Components.dll");

                // Registered after the modules so it can depend on services they register; a
                // singleton, so Stop and Resume see the same instance.
                _container.RegisterSingleton<IClientSvcSignalR, ClientSvcSignalR>();


                _log.Trace(m => m("ClientSvc Instanz wird abgerufen und der ServiceHost wird instanziiert."));

                _clientSvcSignalR = _container.GetInstance<IClientSvcSignalR>();

                // If IWatchdogInfoProvider cannot be resolved, the faulted task ends the process
                // with exit code 0x539 (1337); a successful resolution is simply discarded.
                Task
                    .Run(() => _container.GetInstance<IWatchdogInfoProvider>()) // dient als wachhund, der beendet den task sofort wenn die resource nicht aufdeckbar ist
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            // Common.Logging is used here as well as Loupe, since the Loupe
                            // session may already be closed.
                            _log.Fatal(m => m(t.Exception?.Message), t.Exception); // nur als notfall log raus legen, loupe ist bereits deaktiviert möglicherweise
                            Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Crashed, t.Exception?.Message);
                            // Exit skips Stop, so the SignalR connection and the service host are
                            // not closed.
                            System.Environment.Exit(0x539); // wir schießen Sinnlos hier alles nieder
                        }
                    });
                
                Task.Run(() =>
                {
                    _clientSvcSignalR.InitServerSvcToClientSvcProxy()
                        .ContinueWith(t =>
                        {
                            // Without a server connection the service cannot work, so it ends with
                            // exit code 4321 instead of running on without it.
                            if (t.IsFaulted)
                            {
                                string errorMessage = "Es konnte keine Verbindung zum SignalR - Server hergestellt werden. Der Dienst wird beendet.";
                                _log.Fatal(m => m(errorMessage), t.Exception); // nur als notfall log raus legen, loupe ist bereits deaktiviert möglicherweise
                                Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Crashed, errorMessage);
                                System.Environment.Exit(4321); // wir schießen hier sinnlos alles nieder
                            }

                            // The host is built only after the proxy is initialised, because it is
                            // given the connected IClientSvcSignalR instance. The server calls the
                            // client on its TCP endpoint (IServerSvcToClientSvc) when it uses WCF.
                            _serviceHost = BaseServiceHostFactory.CreateBaseServiceHost(_clientSvcSignalR, ServiceAddresses.ClientSvcTcpBase);
                            _serviceHost.AddSecureTcpEndpoint<IServerSvcToClientSvc>(ServiceAddresses.ClientSvcTcpUri);

                            _log.Debug(m => m("ServiceHost wird geöffnet."));

                            Task.Run(() =>
                            {
                                // Open runs on its own task, so the endpoint list below can be
                                // read before the host is actually open; an error from Open is
                                // logged by the continuation.
                                _serviceHost.Open();
                                // Über WCF erreicht der Server den Client erst jetzt: die Anmeldung wird wiederholt, damit er ihn prüft und einträgt.
                                if (_clientSvcSignalR.UseWcf) _clientSvcSignalR.SendClientInfo();
                            }).ContinueWith(o =>
                            {
                                if (o.IsFaulted)
                                    _log.Error(m => m("ServiceHost konnte nicht geöffnet werden, der Server erreicht den Client nicht über WCF."), o.Exception);
                            });

                            string endpoints = string.Join("\n", _serviceHost.Description.Endpoints.Select(x => x.Address.ToString()));

                            if (System.Environment.UserInteractive)
                            {
                                Console.WriteLine("Endpoint: " + endpoints);
                            }
                            _log.Debug(m => m("Endpoint: {0}", endpoints));

                            // A failure in this optional service is logged without stopping the
                            // service.
                            try
                            {
                                var endpointsClientService = this._container.GetInstance<IEndpointsClientService>();
                                this._clientSvcSignalR.OpenEndpointsClientService(endpointsClientService);
                            }
                            catch (Exception ex)
                            {
                                // Trotz Fehler wird nichts beendet
                                string errorMessage = $"EndpointsClientService konnte nicht erstellt werden.";
                                this._log.Error(m => m(errorMessage), ex);

                            }
                        });
                });

            }
            catch (Exception ex)
            {
                // Only synchronous setup errors, such as module loading or resolution, reach this
                // catch; the service keeps running without a connection.
                _log.Error(m => m(ex.Message), ex);
            }
        }

        public void Stop()
        {
            try
            {
                _log.Trace(m => m("ClientSvc meldet sich vom SignalR-Server ab."));
                // If Start failed before the container was created, this throws and is logged as a
                // warning.
                IClientSvcSignalR clientSvcSignalR = _container.GetInstance<IClientSvcSignalR>();
                clientSvcSignalR.DisconnectSignalR();
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("Fehler beim abmelden vom SignalR-Server, vermutlich war dieser Client bereits abgemeldet."), ex);
            }

            try
            {
                _log.Trace(m => m("ServiceHost wird geschlossen..."));
                // Null when Stop runs before the connection continuation created the host.
                _serviceHost?.Close();
                _log.Trace(m => m("ServiceHost wurde geschlossen."));
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
                // Rethrown so the service controller sees that the stop failed.
                throw;
            }
        }

        public void Resume()
        {
            _log.Info(m => m("Der Client wurde aus dem Suspended Modus gestartet. {0} wird ausgeführt....", nameof(Resume)));

            // um zu vermeiden, dass der SignalR-Server den Client als Dead betrachtet, sobald dieser aus dem Suspended-Modus aufgeweckt wird
            // warten wir zwei Minuten
            // wird ein Signal-Timeout-Event gefeuert, obwohl der Client aufgeweckt wird, mach der Server mit diesem Client ganz schreckliche Dinge ;)
            Task.Delay(TimeSpan.FromMinutes(2)).Wait();

            // Resume blocks its caller for the full two minutes before reconnecting.
            Task.Run(() => _clientSvcSignalR.ReconnectToServer()
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        string errorMessage = "Es konnte keine Verbindung zum SignalR - Server hergestellt werden. Der Dienst wird beendet.";
                        _log.Fatal(m => m(errorMessage), t.Exception); // nur als notfall log raus legen, loupe ist bereits deaktiviert möglicherweise
                        Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Crashed, errorMessage);
                        System.Environment.Exit(4321); // wir schießen hier sinnlos alles nieder
                    }

                    // Sends the client information again after the reconnect; it runs only when
                    // the reconnect did not fault.
                    _clientSvcSignalR.SendClientInfo();
                }));
        }
    }
}
