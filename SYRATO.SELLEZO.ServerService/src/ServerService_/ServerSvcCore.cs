/*
 * Acts as the server's central WCF service object: one instance serves every call, concurrently,
 * so the protocol list and the permission cache are guarded by their own lock objects. At
 * construction it loads client records into the cache and the protocol into memory, fills the
 * permission cache and runs cleanup steps. It then starts a timer that sends a heartbeat to each
 * client GetClients returns. Commands and queries go through the injected processors, and pushes
 * to clients go through the SignalR service. Other operations toggle firewall rules or the
 * loopback-only active IP, restart the Windows services, and keep per-machine values in the cache
 * under keys built from the lower-cased machine name.
 */
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.MssqlMaintenance;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using LazyCache;
using MoreLinq;
using ServiceController = System.ServiceProcess.ServiceController;
using ServiceControllerStatus = System.ServiceProcess.ServiceControllerStatus;
using NetFwTypeLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Timers;
using SYRATO.EmployeeManager.Contracts.DataContracts;

namespace SYRATO.SELLEZO.ServerService_
{
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        MaxItemsInObjectGraph = int.MaxValue)]
    public partial class
        ServerSvcCore : IServerSvc,
            SYRATO.SELLEZO.OperationContracts_.Client.IClientSvcToServerSvc,
            SYRATO.SELLEZO.OperationContracts_.Server.IServerAppToServerSvc,
            SYRATO.SELLEZO.OperationContracts_.Server.IUserAdministration,
            ISvcHostToSvc
    {
        /// <summary>
        /// Backing field for ServerAppChannelFactory; it stays null until the property is first
        /// read.
        /// </summary>
        private ChannelFactory<IServerSvcToServerApp> _serverAppChannelFactory;

        private ChannelFactory<IServerSvcToServerApp> ServerAppChannelFactory
        {
            // Builds the pipe factory on first read. Assigning null through the setter makes the
            // next read build a fresh factory.
            get => _serverAppChannelFactory ?? (_serverAppChannelFactory =
                ChannelFactoryBuilder.GetPipeFactory<IServerSvcToServerApp>(
                    ServiceAddresses.ServerAppPipeUri));
            set => _serverAppChannelFactory = value;
        }

        private readonly ICommandProcessor _commandProcessor;
        /// <summary>
        /// Each lock object guards one piece of shared state: in this code _protocolLock guards
        /// _protocol and _permissionsLock guards _permissions with its timestamp.
        /// </summary>
        private readonly object _clientsLock = new object();
        private readonly object _clientChannelFactoriesLock = new object();
        private readonly object _protocolLock = new object();
        private readonly object _permissionsLock = new object();

        /// <summary>
        /// Per-machine client channel factories keyed by machine name. OnEndpointNotFoundException
        /// drops a machine's entry once that machine is found to be offline.
        /// </summary>
        private readonly Dictionary<string, ChannelFactory<IServerSvcToClientSvc>> _clientChannelFactories =
            new Dictionary<string, ChannelFactory<IServerSvcToClientSvc>>();

        private readonly IQueryProcessor _queryProcessor;
        /// <summary>
        /// In-memory copy of the protocol. Load replaces it wholesale from the database;
        /// OnProtocolEntryWritten and Install append to it.
        /// </summary>
        private List<ProtocolDto> _protocol = new List<ProtocolDto>();
        /// <summary>
        /// MinValue makes the first GetPermissions call fetch from the product service, because the
        /// elapsed time is then far above 12 hours.
        /// </summary>
        private DateTime _lastApplicationsPermissionsUpdate = DateTime.MinValue;
        private readonly IPCSv2Client _pcsV2;
        private readonly IEvsaNex _evsaNex;
        private readonly IConfigReader _configReader;
        private readonly IAutoUpdateManager _autoUpdateManager;
        private readonly IFileStore _fileStore;
        private readonly IProductInfoManager _productInfoManager;
        private readonly IOnlineLicenseServiceSellezo _onlineLicenseServiceSellezo;
        private readonly ILanguageManager _languageManager;
        private readonly ISystemInformationTransmitter _systemInformationTransmitter;
        private readonly IServerSvcSignalR _serverSvcSignalR;
        private readonly IConnectionIdToClientStore _connectionIdToClientStore;
        private readonly ILicenseServiceSignalR _licenseServiceSignalR;
        private readonly ISqlMaintenanceSettingsManager _sqlMaintenanceSettingsManager;
        private readonly ISqlMaintenanceSettingsMapper _sqlMaintenanceSettingsMapper;
        private readonly ISqlMaintenanceFunctions _sqlMaintenanceFunctions;
        private readonly ISetupProvider _setupProvider;
        private readonly IAppCache _memoryCache;
        private readonly IMaintenanceWorker _sqlMaintenanceWorker;
        private readonly ILoggingHandler _loggingHandler;
        private readonly ISqlMaintenanceInformationManager _sqlMaintenanceInformationManager;
        private readonly ILicenseInfo _licenseInfo;
        private readonly ILog _log;
        private IEnumerable<Permission> _permissions;
        /// <summary>
        /// Windows service name used with ServiceController to stop and restart the client service.
        /// </summary>
        private const string SellezoClientServiceName = "KSRSMCClient";
        private const string SellezoServerServiceName = "KSRSMCServer";
        /// <summary>
        /// Host name read once, when the instance is created.
        /// </summary>
        private readonly string _serverMachineName = Dns.GetHostName();

        public ServerSvcCore(
            ICommandProcessor commandProcessor,
            IQueryProcessor queryProcessor,
            IPCSv2Client pcsV2,
            IEvsaNex evsaNex,
            IConfigReader configReader,
            IAutoUpdateManager autoUpdateManager,
            IFileStore fileStore,
            IProductInfoManager productInfoManager,
            IOnlineLicenseServiceSellezo onlineLicenseServiceSellezo,
            ILanguageManager languageManager,
            ISystemInformationTransmitter systemInformationTransmitter,
            IServerSvcSignalR serverSvcSignalR,
            ILicenseServiceSignalR licenseServiceSignalR,
            IConnectionIdToClientStore connectionIdToClientStore,
            ISqlMaintenanceSettingsManager sqlMaintenanceSettingsManager,
            ISqlMaintenanceSettingsMapper sqlMaintenanceSettingsMapper,
            IMaintenanceWorker sqlMaintenanceWorker,
            ILoggingHandler loggingHandler,
            ISqlMaintenanceInformationManager sqlMaintenanceInformationManager,
            ILicenseInfo licenseInfo,
            ISqlMaintenanceFunctions sqlMaintenanceFunctions,
            ISetupProvider setupProvider,
            IAppCache memoryCache)
        {
            _commandProcessor = commandProcessor;
            _queryProcessor = queryProcessor;
            _pcsV2 = pcsV2;
            _evsaNex = evsaNex;
            _configReader = configReader;
            _autoUpdateManager = autoUpdateManager;
            _fileStore = fileStore;
            _productInfoManager = productInfoManager;
            _onlineLicenseServiceSellezo = onlineLicenseServiceSellezo;
            _languageManager = languageManager;
            _systemInformationTransmitter = systemInformationTransmitter;
            _serverSvcSignalR = serverSvcSignalR;
            _connectionIdToClientStore = connectionIdToClientStore;
            _licenseServiceSignalR = licenseServiceSignalR;
            _sqlMaintenanceSettingsManager = sqlMaintenanceSettingsManager;
            _sqlMaintenanceSettingsMapper = sqlMaintenanceSettingsMapper;
            _sqlMaintenanceWorker = sqlMaintenanceWorker;
            _loggingHandler = loggingHandler;
            _sqlMaintenanceInformationManager = sqlMaintenanceInformationManager;
            _licenseInfo = licenseInfo;
            _sqlMaintenanceFunctions = sqlMaintenanceFunctions;
            _setupProvider = setupProvider;
            _memoryCache = memoryCache;
            // Every protocol entry the SignalR service reports from now on is mirrored into
            // _protocol and the database.
            _serverSvcSignalR.ProtocolEntryWritten += OnProtocolEntryWritten;
            _log = LogManager.GetLogger<ServerSvcCore>();
            // Load catches and logs its own exceptions, so construction continues even when the
            // clients, the protocol or the permissions cannot be read.
            Load();
            AutoUpdate();
            DeleteAndCleanUpFileStore();
            DeleteAndCleanUpProtocols();
            // _interval is a field initializer, so it is already 30 000 ms here. The first tick
            // fires after 30 seconds; CheckHeartbeats then raises the interval to 9 minutes, so
            // the short delay applies only once.
            _clientHeartbeatTimer = new System.Timers.Timer(_interval);
            _clientHeartbeatTimer.Elapsed += (sender, args) => { CheckHeartbeats(); };
            _clientHeartbeatTimer.Start();
        }

        /// <summary>
        /// Failures are logged and not rethrown, so a failed cleanup does not stop construction.
        /// </summary>
        private void DeleteAndCleanUpProtocols()
        {
            try
            {
                _commandProcessor.Process(new DeleteProtocolsCommand());
            }
            catch (Exception exception)
            {
                _log.Error(m => m("Fehler bei DeleteAndCleanUpProtocols."), exception);
            }
        }
        /// <summary>
        /// Only the list append is under the lock; the database write follows outside it, and an
        /// exception from the command processor is not caught here.
        /// </summary>
        private void OnProtocolEntryWritten(object sender, ProtocolEntryWrittenArgs args)
        {
            lock (_protocolLock)
            {
                _protocol.Add(args.ProtocolDto);
            }

            _commandProcessor.Process(new AddProtocolEntryCommand(args.ProtocolDto));
        }

        /// <summary>
        /// Fills the cache with no time-based expiry. "clientNames" holds the names in their
        /// original case, while each client record is keyed by its lower-cased name: "PC-01" is
        /// stored under "pc-01". If a later step throws, the cache entries already added remain.
        /// </summary>
        private void Load()
        {
            try
            {
                _log.Trace(m => m("SMCdata wird geladen."));
                var clients = _queryProcessor
                    .Process(new ClientsQuery()).ToList();
                var clientNames = clients.Select(x => x.MachineName).ToList();
                _memoryCache.Add("clientNames", clientNames, DateTimeOffset.MaxValue);
                foreach (var client in clients)
                    _memoryCache.Add(client.MachineName.ToLower(), client, DateTimeOffset.MaxValue);
                lock (_protocolLock)
                {
                    _protocol = _queryProcessor.Process(new ProtocolsQuery()).ToList();
                }

                // Called only to fill _permissions and its timestamp; the returned sequence is
                // discarded.
                GetPermissions();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        private readonly System.Timers.Timer _clientHeartbeatTimer;
        /// <summary>
        /// 30 seconds is 30 000 ms.
        /// </summary>
        private readonly double _interval = TimeSpan.FromSeconds(30).TotalMilliseconds;

        /// <summary>
        /// Runs on the timer's thread as well as on direct calls, and sets the interval to 540 000
        /// ms (9 minutes) each time. The client list is copied with ToList before the heartbeats
        /// are sent.
        /// </summary>
        public void CheckHeartbeats()
        {
            _log.Trace(m => m("CheckHeartbeats."));
            _clientHeartbeatTimer.Interval = TimeSpan.FromMinutes(9).TotalMilliseconds;
            var clientList = GetClients().ToList();
            foreach (var client in clientList)
                SendClientHeartbeat(client.MachineName);
        }

        /// <summary>
        /// Both VCS company description operations pass the connection string straight to a command
        /// or query.
        /// </summary>
        public void UpdateVcsCompanyDescription(string connectionstring, VcsCompanyDescription vcsCompanyDescription) =>
            _commandProcessor.Process(
                new UpdateVcsCompanyDescriptionCommand(connectionstring, vcsCompanyDescription));

        public VcsCompanyDescription GetVcsCompanyDescription(string connectionstring) =>
            _queryProcessor.Process(new GetVcsCompanyDescriptionQuery(connectionstring));

        public string ServerMigrationFirewallRulesToggle()
        {
            // The firewall policy and the rule objects are COM objects from the Windows Firewall
            // API, created from their ProgIDs.
            var firewallPolicy =
                (NetFwTypeLib.INetFwPolicy2)
                Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

            var firewallRules = new List<INetFwRule>();

            string path = AppDomain.CurrentDomain.BaseDirectory;

            // First rule: block traffic for the server service executable in this application's
            // base directory.
            INetFwRule sellezoRule = (INetFwRule)
                Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
            sellezoRule.ApplicationName = path + @"SYRATO.SELLEZO.ServerService.exe";
            sellezoRule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
            sellezoRule.Enabled = true;
            sellezoRule.InterfaceTypes = "All";
            sellezoRule.Name = @"SYRATO SELLEZO Server Serverumzug";
            firewallRules.Add(sellezoRule);

            // Second rule: block outbound UDP to the listed remote addresses on the listed remote
            // ports.
            INetFwRule udpRule =
                (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
            udpRule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
            udpRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
            udpRule.Enabled = true;
            udpRule.InterfaceTypes = "All";
            string addresses = "239.255.255.250,255.255.255.255";
            udpRule.RemoteAddresses = addresses;
            int protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
            udpRule.Protocol = protocol;
            string remoteports = "3702,31347";
            udpRule.RemotePorts = remoteports;
            udpRule.Name = "SYRATO WcfUdp Serverumzug";
            firewallRules.Add(udpRule);

            var existingRuleNames = firewallPolicy.Rules.OfType<INetFwRule>().Select(x => x.Name).ToArray();
            var additionalRuleNames = firewallRules.Select(x => x.Name).ToArray();

            // The toggle state is read from the rule names. If either name already exists, both
            // rules are removed; if neither exists, both are added.
            bool rulesExist = existingRuleNames.Intersect(additionalRuleNames).Any();

            // The client service is stopped, and the call waits with no timeout until it reports
            // Stopped, before the rules change. It is started again afterwards.
            var sellezoService =
                new ServiceController
                {
                    ServiceName = SellezoClientServiceName
                };

            if (sellezoService.Status != ServiceControllerStatus.Stopped)
            {
                sellezoService.Stop();
            }

            sellezoService.WaitForStatus(ServiceControllerStatus.Stopped);

            if (rulesExist)
            {
                firewallRules.ForEach(rule =>
                {
                    firewallPolicy.Rules.Remove(rule.Name);
                });
            }

            if (!rulesExist)
            {
                firewallRules.ForEach(rule =>
                {
                    firewallPolicy.Rules.Add(rule);
                });
            }

            sellezoService.Start();

            // "on" means the blocking rules were just added and "off" means they were removed.
            return !rulesExist ? "on" : "off";
        }

        public void ToggleSingleWorkstationMode()
        {
            SetActiveIp(TryGetAppSetting(StaticConfig.Configuration, "ActiveIp") == "127.0.0.1"
                ? string.Empty
                : "127.0.0.1");

            var sellezoService =
                new ServiceController
                {
                    ServiceName = SellezoClientServiceName
                };

            if (sellezoService.Status != ServiceControllerStatus.Stopped)
            {
                sellezoService.Stop();
            }

            sellezoService.WaitForStatus(ServiceControllerStatus.Stopped);

            sellezoService.Start();

            // The server service is restarted through cmd, with & running net start after net
            // stop. Process.Start returns without waiting for either.
            var sellezoServerRestart = @"/C net stop ""KSRSMCServer""&net start ""KSRSMCServer""";
            Process.Start("CMD.exe", sellezoServerRestart);
        }

        /// <summary>
        /// Returns null when the ActiveIp key is absent.
        /// </summary>
        public string GetConfiguredActiveIp() => TryGetAppSetting(StaticConfig.Configuration, "ActiveIp");

        private static void SetActiveIp(string ip)
        {
            // Adds the key if absent, otherwise overwrites its value. Save writes only the
            // modified settings, and RefreshSection makes later ConfigurationManager reads of
            // appSettings return the new value instead of a cached one.
            if (StaticConfig.Configuration.AppSettings.Settings["ActiveIp"] == null)
                StaticConfig.Configuration.AppSettings.Settings.Add("ActiveIp", ip);
            else
                StaticConfig.Configuration.AppSettings.Settings["ActiveIp"].Value = ip;
            StaticConfig.Configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        private static string TryGetAppSetting(Configuration configuration,
            string node)
        {
            try
            {
                // For a missing key the settings indexer returns null, so .Value throws; the catch
                // turns that, and any other failure, into null.
                return configuration.AppSettings.Settings[node].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private IEnumerable<Permission> GetPermissions()
        {
            try
            {
                // Permissions are cached for 12 hours. With a last update at 08:00, a call at
                // 19:59 returns the cache, and a call at 20:00 fetches again, since exactly 12
                // hours is not below the limit.
                if (DateTime.Now - _lastApplicationsPermissionsUpdate < TimeSpan.FromHours(12))
                    return _permissions;
                _log.Trace(m => m("Berechtigungen werden vom ProductsConfigService abgerufen."));
                // The product-service permissions are copied into local Permission objects and
                // materialized with ToArray before the cache is replaced.
                var result = _pcsV2.GetPermissions().Select(p => new Permission
                {
                    Id = p.Id,
                    Name = p.Name,
                    ApplicationId = p.ApplicationId,
                    DefaultValue = p.DefaultValue,
                    Path = p.Path
                }).ToArray();

                lock (_permissionsLock)
                {
                    _permissions = result;
                    _lastApplicationsPermissionsUpdate = DateTime.Now;
                }

                return _permissions;
            }
            catch (Exception exception)
            {
                _log.Error(m => m("Fehler beim Abruf der Berechtigungen vom PCS.\n{0}", exception.Message), exception);
                // On failure the cache and the timestamp stay unchanged, so the next call tries
                // the fetch again; this call returns an empty sequence.
                return Enumerable.Empty<Permission>();
            }
        }

        private void OnEndpointNotFoundException(string machineName)
        {
            // Removing a machine that has no cached factory does nothing.
            lock (_clientChannelFactoriesLock) _clientChannelFactories.Remove(machineName);

            _log.Warn(m => m("Client {0} ist offline und wurde aus den ChannelFactories entfernt.", machineName));

            UpdateClientStatusAndNotifyWebsites(new ClientWithStatus
                {ClientStatus = ClientStatus.Offline, MachineName = machineName});
        }

        /// <summary>
        /// When the machine has a SignalR connection, the install goes over SignalR and a protocol
        /// entry is written directly, both to _protocol and to the database. Otherwise the overload
        /// that takes the file information is used. The file information is read before the branch,
        /// so both paths use it.
        /// </summary>
        public void Install(string machineName, Guid fileId)
        {
            var google = _connectionIdToClientStore.TryGetConnectionIdByName(machineName);
            var fileInformation = GetFileInformation(fileId);
            if (google.found)
            {
                _serverSvcSignalR.Install(machineName, fileId);
                var protocol = new ProtocolDto
                {
                    TimeStamp = DateTime.Now,
                    Action = @"Install",
                    MachineName = machineName,
                    Arguments = fileInformation.Parameters,
                    ProcessName = fileInformation.Alias
                };
                lock (_protocolLock)
                {
                    _protocol.Add(protocol);
                }

                _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
            }
            else
            {
                Install(machineName, fileInformation);
            }
        }

        /// <summary>
        /// ToList runs GetClientDetails for every name during this call, not when the caller
        /// enumerates the result.
        /// </summary>
        public IEnumerable<ClientExtendedDto> GetClientsWithDetails(IEnumerable<string> machineNames) =>
            machineNames.Select(machineName => GetClientDetails(machineName)).ToList();

        /// <summary>
        /// Passes an empty string as the second argument.
        /// </summary>
        public void ShowLogOffWarningToClient(string machineName) =>
            _serverSvcSignalR.ShowLogOffWarningToClient(machineName, string.Empty);

        public void SendMailForOfflineClients(IEnumerable<string> clientNames)
        {
            _log.Trace(m => m(@"E-Mail für Offline Clientsupdates wird versendet."));
            string body = BuildMailBody(clientNames);
            _serverSvcSignalR.SendUpdateNotificationEmail(body);
        }

        /// <summary>
        /// Keys join a fixed prefix and the lower-cased machine name, so "PC-01" reads
        /// "DriveHasEnoughFreeSpacepc-01".
        /// </summary>
        public bool GetDriveHasEnoughFreeSpace(string machineName) =>
            _memoryCache.Get<bool>("DriveHasEnoughFreeSpace" + machineName.ToLower());

        public bool GetMachineWasRebootedRecently(string machineName) =>
            _memoryCache.Get<bool>("MachineWasRebootedRecently" + machineName.ToLower());

        /// <summary>
        /// Creates a new employee manager for each call and returns the Id of the employee cloned
        /// from SourceEmployeeId.
        /// </summary>
        public int SaveEmployee(UserWizardParams userWizardParams) =>
            new EmployeeManagerFactory().CreateManager().CloneEmployee(
                new CloneEmployeeParams
                {
                    DisplayName = userWizardParams.DisplayName,
                    Email = userWizardParams.Email,
                    Phone = userWizardParams.Phone,
                    SourceEmployeeId = userWizardParams.SourceEmployeeId,
                    Username = userWizardParams.UserName,
                    LinkToTcsEmployee = userWizardParams.LinkToTcsEmployee
                }).Id;
        
        public void DeactivateEmployee(int employeeId) =>
            new EmployeeManagerFactory().CreateManager().DeactivateEmployee(employeeId);

        /// <summary>
        /// Collects every "TCS Service" entry reported by any connected client and takes the
        /// highest parsed Version. Version compares part by part, so "1.2.10" beats "1.2.9" where
        /// string ordering would choose "1.2.9". Returns null when no client reports the service.
        /// </summary>
        public Version GetTcsVersion()
        {
            var clients = _serverSvcSignalR.GetClients().ToList();
            var tcsSoftware = new List<SoftwareDtoWithInstallPath>();

            foreach (var clientDto in clients)
                tcsSoftware.AddRange(clientDto.Software.Where(x => x.Name == @"TCS Service").ToList());
            var tcsService = tcsSoftware.MaxBy(x => new Version(x.Version)).FirstOrDefault();

            return tcsService == null || string.IsNullOrWhiteSpace(tcsService.Version)
                ? null
                : new Version(tcsService.Version);
        }

        /// <summary>
        /// German notification text: a header, one " - name" line per station and three trailing
        /// blank lines. An empty name list yields only the header.
        /// </summary>
        private string BuildMailBody(IEnumerable<string> clientNames)
        {
            var body = new StringBuilder();
            body.Append(@"In Ihrem Netzwerk wurde ein SYRATO Update gestartet.");
            body.AppendLine();
            body.Append(@"Folgende Arbeitsstationen werden aktualisiert, sobald sie wieder erreichbar sind:");
            body.AppendLine();
            body.AppendLine();
            foreach (var stationName in clientNames)
            {
                body.AppendLine(@" - " + stationName);
            }

            body.AppendLine();
            body.AppendLine();
            body.AppendLine();
            return body.ToString();
        }

        /// <summary>
        /// Records the schedule in the database, then caches four entries per machine with a
        /// seven-day TimeSpan expiry: the file id list, the total count, the remaining count and
        /// the scheduled time. For "PC-01" with three files, "BatchUpdatespc-01count" and
        /// "BatchUpdatespc-01remainingCount" both start at 3.
        /// </summary>
        public void AddClientUpdatesToDatabase(string machineName, DateTime? scheduledUpDateTime,
            IEnumerable<Guid> updateFileIds)
        {
            _commandProcessor.Process(new AddClientScheduledUpdatesCommand(machineName, scheduledUpDateTime, updateFileIds));
            var updatesList = updateFileIds.ToList();
            _memoryCache.Add("BatchUpdates" + machineName.ToLower(), updatesList, TimeSpan.FromDays(7));
            _memoryCache.Add("BatchUpdates" + machineName.ToLower() + "count", updatesList.Count, TimeSpan.FromDays(7));
            _memoryCache.Add("BatchUpdates" + machineName.ToLower() + "remainingCount", updatesList.Count,
                TimeSpan.FromDays(7));
            _memoryCache.Add("BatchUpdates" + machineName.ToLower() + "scheduledTime", scheduledUpDateTime,
                TimeSpan.FromDays(7));
        }
    }
}
