/*
 * Hosts the server's network services: Start builds a SimpleInjector container, loads module
 * assemblies by file pattern, registers core services, then opens several WCF service hosts and an
 * OWIN/SignalR web app on background tasks. The connection-info host is opened first, and the
 * remaining hosts and background workers are queued from its continuation, where they run in
 * parallel. Each continuation logs a faulted task; for the hosts the process cannot run without,
 * it also ends the Gibraltar session as abnormal and exits. The container and the host fields are
 * shared state written by these tasks and later read by Stop, which broadcasts shutdown and closes
 * down, and Resume, which restarts SignalR and the cyclic jobs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Common.Logging;
using SYRATO.AuthenticationClientShared_.OperationContracts;
using SYRATO.ConnectionInfoServiceClient;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.MssqlMaintenance;
using SYRATO.PCSv2Clients;
using SYRATO.PCSv2Clients.ApiClient;
using SYRATO.PCSv2Clients.ApiRestClient_;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.DataAccess_;
using SYRATO.SELLEZO.InformationTransmitter_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SYRATO.SELLEZO.ServerComponents_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin.Hosting;
using Owin;
using LazyCache;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using SYRATO.SELLEZO.ClientService;

namespace SYRATO.SELLEZO.ServerService_
{
    /// <summary>
    /// Lifecycle object with Start, Stop and Resume; Start must run first, because Stop and Resume
    /// resolve everything from the container that Start creates.
    /// </summary>
    internal class ServerHostSvc: IService
    {
        /// <summary>
        /// Created anew on each Start call and used afterwards by the background tasks, Stop and
        /// Resume to resolve services.
        /// </summary>
        private Container _container;
        /// <summary>
        /// Set by OpenServerSvcHost on a background task, so it is still null if that task has not
        /// finished; Stop therefore closes it with a null-conditional call.
        /// </summary>
        private ServiceHost _serviceHost;
        private ServiceHost _connectionInfoServiceHost;
        private ServiceHost _licenseServiceHost;
        private ServiceHost _authenticationServiceHost;
        private ServiceHost _fileServiceHost;
        /// <summary>
        /// Handle returned by WebApp.Start; disposing it stops the OWIN listener, and Resume
        /// disposes and recreates it.
        /// </summary>
        private IDisposable _signalRServer;

        private readonly ILog _log; 
        
        public ServerHostSvc()
        {
            _log= LogManager.GetLogger<ServerHostSvc>();
        }

        public void Start()
        {
            try
            {
                // Read here only so that it can be written to the log once the container is
                // configured.
                Version serviceVersion = Assembly.GetExecutingAssembly().GetName().Version;
                
                _container = new Container();
                
                //Configuration 
                _container.RegisterInstance(StaticConfig.Configuration);

                //Register modules
                var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                // Each call scans the base directory for assemblies matching the pattern and lets
                // them register into the container; the first pattern uses a wildcard so every
                // component assembly matching it is picked up.
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.SELLEZO.*Components.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.SELLEZO.ConfigReader.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.SELLEZO.DataAccess.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.EvsaNex.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.LicenseServer.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.OnlineLicenseServiceClientSellezo.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.OnlineLicenseServiceConfigReader.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.AuthenticationServer.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.SELLEZO.InformationTransmitter.dll");
                ModuleLoade.LoadModules(_container, baseDir, "SYRATO.MssqlMaintenance.dll");
                // The registrations below follow the module loading; in SimpleInjector,
                // registering a service type that is already registered throws unless overriding
                // is enabled.
                ConnectionInfoServiceClientRegistrations.RegisterComponents(_container);
                
                _container.Register<IConfigAccess, ConfigAccess>(Lifestyle.Singleton);
                _container.Register<IApiRestClient, ApiRestClient>(Lifestyle.Singleton);
                _container.Register<IPCSv2Client, PCSv2Client>(Lifestyle.Singleton);
                // Every resolved IPCSv2Client is wrapped in PCSv2ClientDecorator, which receives
                // the PCSv2Client singleton as the instance it wraps.
                _container.RegisterDecorator<IPCSv2Client, PCSv2ClientDecorator>(Lifestyle.Singleton);
                
                _container.Register<IFileSvc, FileSvc>(Lifestyle.Singleton);
                _container.Register<ISystemInfoCollector, SystemInfoCollector>(Lifestyle.Singleton);

                _container.RegisterSingleton<SignalRHubs.IServerSvcSignalR, ServerSvcSignalR>();
                
                // A single registration object is added for two interfaces, so IServerSvc and
                // IServerAppToServerSvc share one ServerSvcCore instance instead of each getting
                // its own singleton.
                var coreReg = Lifestyle.Singleton.CreateRegistration<ServerSvcCore>(_container);
                _container.AddRegistration(typeof(IServerSvc), coreReg);
                _container.AddRegistration(typeof(IServerAppToServerSvc), coreReg);
                
                // Only IServerSvc resolves to the ServerSvc wrapper around the core;
                // IServerAppToServerSvc still resolves to the bare ServerSvcCore.
                _container.RegisterDecorator<IServerSvc, ServerSvc>(Lifestyle.Singleton);

                // The global SignalR resolver is pointed at a container-backed hub activator so
                // hubs get their dependencies injected; this must happen before StartSignalRServer
                // runs.
                var activator = new SignalRHubs.SimpleInjectorHubActivator(_container);
                GlobalHost.DependencyResolver.Register(typeof(IHubActivator), () => activator);
                
                _log.Info(m => m("Sellezo-Serviceversion: {0}", serviceVersion));
                // Runs synchronously, before any host-opening task is queued.
                CertificateStoreManager.InstallCertificate(); 

                //watchdog
                CertificateDeletedEventLogWatcher.CreateWatcher();
                // The work here is the singleton's construction. If resolving it fails, the
                // process logs the error, ends the Gibraltar session as abnormal and exits with
                // code 1337.
                Task.Run(() => _container.GetInstance<IWatchdogInfoProvider>())
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            _log.Fatal(m => m(t.Exception?.Message), t.Exception);
                            Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Abnormal, t.Exception?.Message);
                            Environment.Exit(1337);
                        }
                    });

                // The connection-info host opens first. Every other task is queued from this
                // continuation, so nothing below starts until that host has finished opening. On a
                // fault the process exits before reaching them.
                Task.Run(OpenConnectionInfoServiceHost)
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            _log.Fatal(m => m(t.Exception?.Message), t.Exception);
                            Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Abnormal, t.Exception?.Message);
                            Environment.Exit(1337);
                        }

                        // A failure of the TSE API host is only logged; the process keeps running
                        // without it.
                        Task.Run(OpenTseApiServiceHost)
                            .ContinueWith(tseApiServiceHostTask =>
                                {
                                    if (tseApiServiceHostTask.IsFaulted)
                                    {
                                        _log.Fatal(m => m(tseApiServiceHostTask.Exception?.Message), tseApiServiceHostTask.Exception);
                                    }
                                });

                        // The proxy is initialised only after the server has started. A start
                        // failure is logged and the proxy is left uninitialised.
                        Task.Run(StartSignalRServer)
                            .ContinueWith(signalRTask =>
                            {
                                if (signalRTask.IsFaulted)
                                {
                                    _log.Fatal(m => m(signalRTask.Exception?.Message), signalRTask.Exception);
                                    return;
                                }
                                _container.GetInstance<SignalRHubs.IServerSvcSignalR>().InitSignalRProxy();
                            });

                        // The system-info collector is resolved only after the server host has
                        // opened successfully, because it is queued from this continuation.
                        Task.Run(OpenServerSvcHost)
                            .ContinueWith(serverSvcHostTask =>
                            {
                                if (serverSvcHostTask.IsFaulted)
                                {
                                    _log.Fatal(m => m(serverSvcHostTask.Exception?.Message), serverSvcHostTask.Exception);
                                    Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Abnormal, serverSvcHostTask.Exception?.Message);
                                    Environment.Exit(1337);
                                }

                                // Resolution errors are caught and logged inside the task, which
                                // then returns null.
                                Task.Run(() =>
                                    {
                                        try
                                        {
                                            return _container.GetInstance<ISystemInfoCollector>();
                                        }
                                        catch (Exception e)
                                        {
                                            _log.Fatal(m => m(e.Message), e);
                                            return null;
                                        }
                                    })
                                    .ContinueWith(systemInfoCollector =>
                                    {
                                        if (systemInfoCollector.IsFaulted)
                                        {
                                            _log.Fatal(m => m(systemInfoCollector.Exception?.Message), systemInfoCollector.Exception);
                                        }
                                    });
                            });
                           
                        // The two transmitters are resolved only after the license host has
                        // opened. Their tasks have no continuation, so their outcome is not
                        // inspected here.
                        Task.Run(OpenLicenseServiceHost)
                            .ContinueWith(licSvc =>
                            {
                                if (licSvc.IsFaulted)
                                {
                                    _log.Fatal(m => m(licSvc.Exception?.Message), licSvc.Exception);
                                    Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Abnormal, licSvc.Exception?.Message);
                                    Environment.Exit(1337);
                                }

                                Task.Run(() => _container.GetInstance<ISystemInformationTransmitter>());
                                Task.Run(() => _container.GetInstance<IApplogInfoTransmitter>());
                            });
                           
                        Task.Run(OpenAuthenticationServiceHost)
                            .ContinueWith(authSvc =>
                            {
                                if (authSvc.IsFaulted)
                                {
                                    _log.Fatal(
                                        m => m(authSvc.Exception?.Message), authSvc.Exception);
                                    Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Abnormal,
                                        authSvc.Exception?.Message);
                                    Environment.Exit(1337);
                                }
                            });

                        Task.Run(OpenFileServiceHost)
                            .ContinueWith(fileSvc =>
                            {
                                if (fileSvc.IsFaulted)
                                {
                                    _log.Fatal(m => m(fileSvc.Exception?.Message), fileSvc.Exception);
                                    Gibraltar.Agent.Log.EndSession(Gibraltar.Agent.SessionStatus.Abnormal, fileSvc.Exception?.Message);
                                    Environment.Exit(1337);
                                }
                            });

                        // A failure of SQL maintenance is only logged, without ending the process.
                        Task.Run(StartSqlMaintenance)
                            .ContinueWith(sqlMaintenanceSvc =>
                            {
                                if (sqlMaintenanceSvc.IsFaulted)
                                {
                                    _log.Fatal(m => m(sqlMaintenanceSvc.Exception?.Message), sqlMaintenanceSvc.Exception);
                                }
                            });

                        // Start is awaited inside the try so that an asynchronous failure is
                        // caught too; it is logged at Error level and does not end the process.
                        Task.Run(async () =>
                        {
                            try
                            {
                                await _container.GetInstance<IUdpBroadcastDiscoveryListener>().Start();
                            }
                            catch (Exception e)
                            {
                                _log.Error(m => m("Fehler in {0} {1}", nameof(IUdpBroadcastDiscoveryListener), nameof(IUdpBroadcastDiscoveryListener.Start)), e);
                            }
                        });

                        // Seeds the scheduled-update cache on its own task, in parallel with the
                        // host openings.
                        Task.Run(() => { InitClientUpdatesCache(); }); 
                    });
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        /// <summary>
        /// Shared by Start and Resume; it resolves the maintenance worker from the container and
        /// starts it.
        /// </summary>
        private void StartSqlMaintenance()
        {
            _log.Trace(m => m("Start SQL Maintenance"));
            _container.GetInstance<IMaintenanceWorker>().Start();
        }

        /// <summary>
        /// WebApp.Start(url) without a startup type uses OWIN's startup-class discovery; the
        /// returned handle is kept so that Stop and Resume can dispose it.
        /// </summary>
        private void StartSignalRServer()
        {
            var url =  ServiceAddresses.SignalRServerUri.ToString();
            _log.Info(m => m("SignalR-Server wird gestartet {0}",url));
            _signalRServer = WebApp.Start(url);
            _log.Info(m => m("SignalR-Server started at {0}", url));
        }

        /// <summary>
        /// Writes four cache entries for each scheduled update, keyed by "BatchUpdates" plus the
        /// lower-cased machine name, so lookups do not depend on the machine name's case. For
        /// example, machine "POS-01" with three file ids gives "BatchUpdatespos-01" holding the id
        /// list, "…count" = 3, "…remainingCount" = 3 and "…scheduledTime". Every entry expires
        /// after seven days. A null query result leaves the cache untouched.
        /// </summary>
        private void InitClientUpdatesCache()
        {
            var queryProcessor = _container.GetInstance<IQueryProcessor>();
            var cache = _container.GetInstance<LazyCache.IAppCache>();

            IEnumerable<ClientScheduledUpdates> scheduledUpdates = queryProcessor.Process(new GetAllClientScheduledUpdatesQuery());
            if (scheduledUpdates == null)
                return;
            
            foreach (var update in scheduledUpdates)
            {
                // ToList stores a materialised copy of the ids rather than a deferred sequence.
                cache.Add("BatchUpdates" + update.MachineName.ToLower(), update.UpdateFileIds.ToList(), TimeSpan.FromDays(7));
                cache.Add("BatchUpdates" + update.MachineName.ToLower() + "count", update.UpdateFileIds.Count(), TimeSpan.FromDays(7));
                // The remaining count starts out equal to the total count.
                cache.Add("BatchUpdates" + update.MachineName.ToLower() + "remainingCount", update.UpdateFileIds.Count(), TimeSpan.FromDays(7));
                cache.Add<DateTime?>("BatchUpdates" + update.MachineName.ToLower() + "scheduledTime", update.ScheduledTime, TimeSpan.FromDays(7));
            }
        }

        /// <summary>
        /// Both shutdown broadcasts go out while the SignalR listener and the server host are still
        /// open. After that, SignalR is disposed, the server host is closed and SQL maintenance is
        /// stopped. Any failure is logged and rethrown to the caller.
        /// </summary>
        public void Stop()
        {
            try
            {
                _container.GetInstance<IServerSvc>().BroadcastServerShutdown();
                _container.GetInstance<SignalRHubs.IServerSvcSignalR>().BroadcastServerShutdown();
                
                _log.Trace(m => m("Der SignalR Server wird geschlossen"));
                _signalRServer?.Dispose();
                _log.Trace(m => m("ServiceHost wird geschlossen."));
                _serviceHost?.Close();
                _log.Trace(m => m("SQL Maintenance wird geschlossen."));
                _container.GetInstance<IMaintenanceWorker>().Stop();

            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Blocks the calling thread for one minute before restarting. The old SignalR listener is
        /// disposed before StartSignalRServer binds the same URL again. After that, the cyclic
        /// transmission, system-info saving and SQL maintenance are restarted.
        /// </summary>
        public void Resume()
        {
            _log.Trace(m => m("Call Resume Service"));
            Task.Delay(TimeSpan.FromMinutes(1)).Wait();
            _signalRServer?.Dispose();
            StartSignalRServer();
            _container.GetInstance<IApplogInfoTransmitter>().CyclicTransmission();
            _container.GetInstance<ISystemInfoCollector>().CyclicSaveSystemInfo();
            StartSqlMaintenance();
        }

        /// <summary>
        /// The host gets both a TCP and a named-pipe base address. The relative "pipe" address
        /// resolves against the pipe base, because WCF matches a relative address to the base
        /// address with the binding's scheme.
        /// </summary>
        private void OpenServerSvcHost()
        {
            try
            {
                _log.Info(m => m("ServerServiceHost wird erstellt..."));
                _serviceHost = BaseServiceHostFactory.CreateBaseServiceHost(
                    _container.GetInstance<IServerSvc>(),
                    new[]
                    {
                        ServiceAddresses.ServerSvcTcpBase,
                        ServiceAddresses.ServerSvcPipeBase,
                    });
                _serviceHost.AddSecureTcpEndpoint<IClientSvcToServerSvc>(ServiceAddresses.ServerSvcTcpUri);

                _serviceHost.AddServiceEndpoint(typeof(IServerAppToServerSvc), BindingFactory.CreateNetNamedPipeBinding(),
                    "pipe");
                _log.Info(m => m("ServerServiceHost wird geöffnet."));
                // All endpoints must be added before Open, because a WCF ServiceHost rejects
                // description changes once it is opened.
                _serviceHost.Open();

                var endpointAddresses = string.Join("\n",
                    _serviceHost.Description.Endpoints.Select(x => x.Address));

                // The endpoint list goes to the console only when running interactively, such as
                // from a console rather than as a service; it is logged either way.
                if (Environment.UserInteractive)
                    Console.WriteLine("Endpoints:" + endpointAddresses);

                _log.Info(m => m("ServerServiceHost erfolgreich geöffnet.\nEndpoints:\n{0}",
                    endpointAddresses));
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// This host is kept only in a local variable, not in a field like the other hosts.
        /// </summary>
        private void OpenTseApiServiceHost()
        {
            try
            {
                _log.Info(m => m("TseApiServiceHost wird erstellt..."));

                var binding = GetWebHttpsBinding();
                var behavior = GetWebHttpsBehavior();

                // Hosting a service object instance this way requires that service to use
                // single-instance mode in WCF.
                var tseApiServiceHost = new System.ServiceModel.ServiceHost(_container.GetInstance<ITseApi>(),
                    new[] { ServiceAddresses.TseApiUri });
                BindingFactory.LeaveOutHelpPageTransactionFlow(tseApiServiceHost);

                // The empty relative address places this endpoint directly at the TseApiUri base
                // address.
                tseApiServiceHost.AddServiceEndpoint(typeof(ITseApi),
                        binding, "")
                    .Behaviors.Add(behavior);

                _log.Info(m => m("TseApiServiceHost wird geöffnet."));
                tseApiServiceHost.Open();

                var endpointAdresses = string.Join("\n", tseApiServiceHost.Description.Endpoints.Select(x => x.Address));

                if (Environment.UserInteractive)
                    Console.WriteLine("Endpoints:" + endpointAdresses);

                _log.Info(m => m("TseApiServiceHost erfolgreich geöffnet.\nEndpoints:\n{0}",
                    endpointAdresses));
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Three base addresses, at most one per scheme. The secure TCP endpoints take explicit
        /// URIs, "pipe" resolves against the pipe base, and "client" and "admin" resolve against
        /// the HTTPS base through the web binding's scheme.
        /// </summary>
        private void OpenConnectionInfoServiceHost()
        {
            try
            {
                _log.Info(m => m("ConnectionInfoServiceHost wird erstellt..."));

                _connectionInfoServiceHost = BaseServiceHostFactory.CreateBaseServiceHost(
                    _container.GetInstance<IConnectionInfoService>(),
                    new[]
                    {
                        ServiceAddresses.ConnectionInfoServiceAdminPipe,
                        ServiceAddresses.ConnectionInfoService,
                        ServiceAddresses.ConnectionInfoServiceRest
                    });

                _connectionInfoServiceHost.AddSecureTcpEndpoint<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdmin);
                _connectionInfoServiceHost.AddSecureTcpEndpoint<IConnectionInfoServiceClient>(ServiceAddresses.ConnectionInfoServiceClient);

                _connectionInfoServiceHost.AddServiceEndpoint(typeof(IConnectionInfoServiceAdminClient),
                    BindingFactory.CreateNetNamedPipeBinding(),
                    "pipe");

                // One binding instance and one behavior instance are shared by both REST
                // endpoints.
                var webHttpsBinding = GetWebHttpsBinding();
                var webHttpsBehavior = GetWebHttpsBehavior();

                var endpointInfoClient = _connectionInfoServiceHost
                    .AddServiceEndpoint(typeof(IConnectionInfoServiceClient), webHttpsBinding,
                        "client");

                var endpointInfoAdmin = _connectionInfoServiceHost
                    .AddServiceEndpoint(typeof(IConnectionInfoServiceAdminClient), webHttpsBinding,
                        "admin");

                endpointInfoClient.Behaviors.Add(webHttpsBehavior);
                endpointInfoAdmin.Behaviors.Add(webHttpsBehavior);

                endpointInfoClient.AddEndpointDiscovery();
                endpointInfoAdmin.AddEndpointDiscovery();

                _log.Info(m => m("ConnectionInfoServiceHost wird geöffnet."));
                _connectionInfoServiceHost.Open();

                var endpointAdresses = string.Join("\n", _connectionInfoServiceHost.Description.Endpoints.Select(x => x.Address));

                if (Environment.UserInteractive)
                    Console.WriteLine("Endpoints:" + endpointAdresses);

                _log.Info(m => m("ConnectionInfoServiceHost erfolgreich geöffnet.\nEndpoints:\n{0}",
                    endpointAdresses));
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Returns a new behavior on each call that enables the help page, makes JSON the default
        /// outgoing request and response format, and turns faults into exceptions.
        /// </summary>
        private WebHttpBehavior GetWebHttpsBehavior()
        {
            var webHttpsBehavior = new BindingFactory.WrappedJsonWebHttpBehavior
            {
                HelpEnabled = true,
                DefaultOutgoingRequestFormat = WebMessageFormat.Json,
                DefaultOutgoingResponseFormat = WebMessageFormat.Json,
                FaultExceptionEnabled = true
            };
            return webHttpsBehavior;
        }

        private WebHttpBinding GetWebHttpsBinding()
        {
            // Transport mode requires HTTPS with no client or proxy credentials, so any caller
            // that completes TLS is accepted at this binding level.
            // The mode is also given to the constructor: Mono picks the http or https transport there.
            return new WebHttpBinding(WebHttpSecurityMode.Transport)
            {
                Security =
                {
                    Mode = WebHttpSecurityMode.Transport,
                    Transport =
                    {
                        ProxyCredentialType = HttpProxyCredentialType.None,
                        ClientCredentialType = HttpClientCredentialType.None
                    },
                }
            };
        }

        /// <summary>
        /// This host uses only a named-pipe endpoint, and WCF named pipes accept connections only
        /// from the local machine.
        /// </summary>
        private void OpenLicenseServiceHost()
        {
            try
            {
                _log.Info(m => m("LicenseServiceHost wird erstellt..."));
                _licenseServiceHost = BaseServiceHostFactory.CreateBaseServiceHost(
                    _container.GetInstance<ILicenseService>(),
                    new[]
                    {

                        ServiceAddresses.LicenseServicePipeBase,
                    });
                _licenseServiceHost.AddServiceEndpoint(typeof(ILicenseService), BindingFactory.CreateNetNamedPipeBinding(),
                    "pipe");

                _log.Info(m => m("LicenseServiceHost wird geöffnet."));
                _licenseServiceHost.Open();

                var endpointAddresses = string.Join("\n",
                    _licenseServiceHost.Description.Endpoints.Select(x => x.Address));

                if (Environment.UserInteractive)
                    Console.WriteLine("Endpoints:" + endpointAddresses);

                _log.Info(m => m("LicenseServiceHost erfolgreich geöffnet.\nEndpoints:\n{0}",
                    endpointAddresses));
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Exposes the same IAuthentication contract three times: over secure TCP, over a named
        /// pipe, and as an HTTPS REST endpoint at the HTTPS base address itself.
        /// </summary>
        private void OpenAuthenticationServiceHost()
        {
            try
            {
                _log.Info(m => m("AuthenticationServiceHost wird erstellt..."));
                _authenticationServiceHost = BaseServiceHostFactory.CreateBaseServiceHost(
                    _container.GetInstance<IAuthentication>(),
                    new[]
                    {
                        ServiceAddresses.AuthenticationServiceTcpBase,
                        ServiceAddresses.AuthenticationServicePipeBase,
                        ServiceAddresses.AuthenticationServiceHttpsUri
                    });
                _authenticationServiceHost.AddSecureTcpEndpoint<IAuthentication>(ServiceAddresses.AuthenticationServiceTcpUri);

                _authenticationServiceHost.AddServiceEndpoint(typeof(IAuthentication), BindingFactory.CreateNetNamedPipeBinding(),
                    "pipe");

                var webHttpsBinding = GetWebHttpsBinding();

                var endpoint = _authenticationServiceHost
                    .AddServiceEndpoint(typeof(IAuthentication), webHttpsBinding,
                        "");
                
                // The web behavior is what makes this endpoint a JSON REST endpoint rather than a
                // SOAP one; without it, WebHttpBinding endpoints fail at open.
                var webHttpsBehavior = GetWebHttpsBehavior();

                endpoint.Behaviors.Add(webHttpsBehavior);
                
                endpoint.AddEndpointDiscovery();
                
                _log.Info(m => m("AuthenticationServiceHost wird geöffnet."));
                _authenticationServiceHost.Open();

                var endpointAddresses =
                    string.Join("\n", _authenticationServiceHost.Description.Endpoints.Select(x => x.Address));

                if (Environment.UserInteractive)
                    Console.WriteLine("Endpoints:" + endpointAddresses);

                _log.Info(m => m("AuthenticationServiceHost erfolgreich geöffnet.\nEndpoints:\n{0}",
                    endpointAddresses));
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Unlike the other hosts, this one uses the streaming variants of the TCP endpoint helper
        /// and the named-pipe binding factory.
        /// </summary>
        private void OpenFileServiceHost()
        {
            try
            {
                _log.Info(m => m("FileServiceHost wird erstellt..."));
                _fileServiceHost = BaseServiceHostFactory.CreateBaseServiceHost(
                    _container.GetInstance<IFileSvc>(),
                    new[]
                    {
                        ServiceAddresses.FileServiceTcpBase,
                        ServiceAddresses.FileServicePipeBase,
                    });
                _fileServiceHost.AddSecureTcpStreamingEndpoint<IFileSvc>(ServiceAddresses.FileServiceTcpUri);

                _fileServiceHost.AddServiceEndpoint(typeof(IFileSvc), BindingFactory.CreateNetNamedPipeStreamingBinding(),
                    "pipe");

                _log.Info(m => m("FileServiceHost wird geöffnet."));
                _fileServiceHost.Open();

                var endpointAddresses =
                    string.Join("\n", _fileServiceHost.Description.Endpoints.Select(x => x.Address));

                if (Environment.UserInteractive)
                    Console.WriteLine("Endpoints:" + endpointAddresses);

                _log.Info(m => m("FileServiceHost erfolgreich geöffnet.\nEndpoints:\n{0}",
                    endpointAddresses));
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }
    }
}
