/*
 * Connects this server service to a SignalR hub that relays commands to client machines and
 * receives their reports, and forwards those reports to a local management app through a WCF
 * channel to IServerSvcToServerApp. Outgoing requests such as installs, restarts, session queries
 * and status refreshes become named Invoke calls on the server-to-client hub proxy. Incoming
 * reports arrive through handlers registered on both hub proxies; they update the app cache and
 * the database, and can trigger self-updates, client setups and batched update runs. The cache
 * holds the client list and per-machine entries under string keys. Those entries are shared state
 * that several handlers read, change and write back. The constructor must fill the cache, and
 * InitSignalRProxy must run before any outgoing call, because the proxy field stays null until
 * then.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Timers;
using SYRATO.CommonExtensions;
using SYRATO.LicensingContracts_;
using SYRATO.MailServiceClient;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.InformationTransmitter_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.Extensions;
using LazyCache;
using Microsoft.AspNet.SignalR.Client;
using MoreLinq;
using ILog = Common.Logging.ILog;
using LogManager = Common.Logging.LogManager;

namespace SYRATO.SELLEZO.ServerService_
{
    /// <summary>
    /// Each instance reads the client list into the cache when constructed. The hub connection and
    /// the server-to-client proxy are static, so the latest InitSignalRProxy call on any instance
    /// replaces them for every instance.
    /// </summary>
    [SuppressMessage("ReSharper", "StyleCop.SA1401")]
    public class ServerSvcSignalR : IServerSvcSignalR
    {
        /// <summary>
        /// Shared by all instances. InitSignalRProxy creates it, and ConnectionClosed disposes and
        /// rebuilds it when the connection closes with an error.
        /// </summary>
        private static HubConnection _hubConnection;
        /// <summary>
        /// Proxy for the hub named "ServerSvcToClientSvcHub"; almost all outgoing commands go
        /// through it. It is null until InitSignalRProxy has run on some instance, so an outgoing
        /// call made earlier throws NullReferenceException.
        /// </summary>
        private static IHubProxy _serverSvcToClientServiceProxy;
        private readonly ICommandProcessor _commandProcessor;
        private readonly IFileStore _fileStore;
        private readonly IAutoUpdateManager _autoUpdateManager;
        private readonly IQueryProcessor _queryProcessor;
        private readonly IEvsaNex _evsaNex;
        private readonly IOnlineLicenseServiceSellezo _onlineLicenseServiceSellezo;
        /// <summary>
        /// Cache keys used in this class: "clientNames" holds the list of names, each lowercased
        /// machine name maps to its ClientDto, and the machine name followed by "FCC_installPaths"
        /// holds pending install paths. Per-machine keys also cover the drive and reboot flags, the
        /// "BatchUpdates" entries (list, "count", "remainingCount"), the "transmitCounter" counter
        /// and the heartbeat list.
        /// </summary>
        private readonly IAppCache _memoryCache;
        private readonly IProductInfoManager _productInfoManager;
        private readonly ILog _log;
        /// <summary>
        /// Guards only the read-modify-write of the heartbeat list in SendClientHeartbeat. Other
        /// cache updates in this class take no lock.
        /// </summary>
        private readonly object _clientsLock = new object();
        /// <summary>
        /// The channel factory is built on first access and reused for every forwarded report. Each
        /// report still creates its own channel from it.
        /// </summary>
        private Lazy<ChannelFactory<IServerSvcToServerApp>> _serverAppChannelFactory =
            new Lazy<ChannelFactory<IServerSvcToServerApp>>(() => ChannelFactoryBuilder.GetPipeFactory<IServerSvcToServerApp>(ServiceAddresses.ServerAppPipeUri));

        /// <summary>
        /// Read once per instance. UpdateSellezoServer compares it with the reporting client's name
        /// using ordinal, case-sensitive ==, to decide whether the report came from this server's
        /// own machine.
        /// </summary>
        private readonly string _serverMachineName = Dns.GetHostName();
        /// <summary>
        /// Proxy for the hub named "ClientSvcToServerSvcHub". InitClientProxyEvents subscribes it
        /// to the reports that client services send.
        /// </summary>
        private IHubProxy _clientSvcToServerSvcProxy;

        /// <summary>
        /// Raised for every status report in NotifyClientsStatusToServerApp, before the report is
        /// forwarded to the management app.
        /// </summary>
        public event ProtocolEntryWritten ProtocolEntryWritten;

        public ServerSvcSignalR(ICommandProcessor commandProcessor, IFileStore fileStore, IQueryProcessor queryProcessor,
            IEvsaNex evsaNex, IAutoUpdateManager autoUpdateManager,
            IOnlineLicenseServiceSellezo onlineLicenseServiceSellezo, IAppCache memoryCache, IProductInfoManager productInfoManager)
        {
            _commandProcessor = commandProcessor;
            _fileStore = fileStore;
            _evsaNex = evsaNex;
            _queryProcessor = queryProcessor;
            _autoUpdateManager = autoUpdateManager;
            _onlineLicenseServiceSellezo = onlineLicenseServiceSellezo;
            _memoryCache = memoryCache;
            _productInfoManager = productInfoManager;

            // The logger is requested for the ServerSvcCore type, so entries from this class are
            // logged under that category.
            _log = LogManager.GetLogger<ServerSvcCore>();
            // These ServicePointManager settings apply process-wide to later HTTP connections.
            // They allow unlimited connections per endpoint, send small packets without Nagle
            // coalescing, and post request bodies without waiting for a 100-Continue reply.
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            ServicePointManager.UseNagleAlgorithm = false;
            ServicePointManager.Expect100Continue = false;

            // Has to run in the constructor: GetClients and UpdateClient read the "clientNames"
            // list and dereference it without a null check.
            Load();
        }

        /// <summary>
        /// The getter forces the Lazy. The setter wraps the given factory in a new Lazy, so the
        /// next read returns that factory instead of building one.
        /// </summary>
        private ChannelFactory<IServerSvcToServerApp> ServerAppChannelFactory
        {
            get => _serverAppChannelFactory.Value;
            set
            {
                _serverAppChannelFactory =
                    new Lazy<ChannelFactory<IServerSvcToServerApp>>(() => value);
            }
        }

        /// <summary>
        /// Cleanup all Connections on Client Service
        /// </summary>
        ~ServerSvcSignalR()
        {
            // A null check covers the case where no connection was ever created. Failures to stop
            // are logged as fatal.
            try
            {
                _hubConnection?.Stop();
            }
            catch (Exception e)
            {
                _log.Fatal(m => m("SignalR Destruktor meldet Fehler."), e);
                throw;
            }
        }

        /// <summary>
        /// Runs one ClientsQuery. The names list keeps the original casing, and each ClientDto is
        /// stored under its lowercased name with no expiry. Later lookups lowercase the name, and
        /// UpdateClient compares against the names list ignoring case.
        /// </summary>
        private void Load()
        {
            var allClients = _queryProcessor.Process(new ClientsQuery()).ToList();
            var allClientNames = allClients.Select(x => x.MachineName).ToList();

            _memoryCache.Add("clientNames", allClientNames, DateTimeOffset.MaxValue);

            foreach (var client in allClients)
            {
                _memoryCache.Add(client.MachineName.ToLower(), client, DateTimeOffset.MaxValue);
            }
        }

        public void BroadcastServerShutdown()
        {
            // The only outgoing call in this class that waits for the hub to finish. Every other
            // Invoke returns an unawaited task.
            _serverSvcToClientServiceProxy.Invoke("broadcastServerShutdown").Wait();
        }

        public void InstallClientsWithLogOff(IEnumerable<string> clients, Guid fileId)
        {
            // GetFileInformation throws if the id is unknown or its file is missing on disk, so
            // nothing is sent in those cases.
            var file = GetFileInformation(fileId);
            InstallClientsWithLogOff(clients, file);
        }

        public void Install(string machineName, Guid fileId)
        {
            var file = GetFileInformation(fileId);
            // For files whose CompanyName equals the publisher string, per-machine installer
            // arguments are added. GetFccParameters can return an empty string when nothing on
            // that machine is out of date.
            if (file.CompanyName.Equals("DF Deutsche Fiskal GmbH"))
            {
                // The parameters belong to this machine only, so they go on a copy of the shared file information.
                file = Newtonsoft.Json.JsonConvert.DeserializeObject<FileInformationDto>(Newtonsoft.Json.JsonConvert.SerializeObject(file));
                file.Parameters = GetFccParameters(machineName);
            }
            Install(machineName, file);
        }

        public void InstallWithLogOff(string machineName, Guid fileId)
        {
            var file = GetFileInformation(fileId);
            if (file.CompanyName.Equals("DF Deutsche Fiskal GmbH"))
            {
                // The parameters belong to this machine only, so they go on a copy of the shared file information.
                file = Newtonsoft.Json.JsonConvert.DeserializeObject<FileInformationDto>(Newtonsoft.Json.JsonConvert.SerializeObject(file));
                file.Parameters = GetFccParameters(machineName);
            }
            InstallWithLogOff(machineName, file);
        }

        /// <summary>
        /// Builds installer arguments that update one outdated install of the publisher's software
        /// at a time. It first takes the highest FileVersionComputed among store files of that
        /// publisher; First throws if the store has none. It then collects the InstallLocation of
        /// each entry in the machine's software list from that publisher whose version is below
        /// that. new Version throws on an unparsable version string.
        /// </summary>
        private string GetFccParameters(string machineName)
        {
            //Find newest FCC versions
            var fccHighestVersion = _fileStore.FileInformations.Where(x => x.CompanyName.Equals("DF Deutsche Fiskal GmbH")).MaxBy(x => x.FileVersionComputed).First().FileVersionComputed;

            List<string> fccInstallPaths = GetClientDetails(machineName).Client.Software
                .Where(x => x.Publisher.Equals("DF Deutsche Fiskal GmbH") && fccHighestVersion > new Version(x.Version).ToVersionWithoutUndefined()).Select(x => x.InstallLocation).ToList();

            // The cached path list is filled only when it is empty, so pending paths are used up
            // one per call before the client's software list is read again.
            var installPathList = _memoryCache.Get<List<string>>($"{machineName}FCC_installPaths") ?? new List<string>();
            // Example: two outdated installs at A and B. The first call caches [A, B] and returns
            // arguments for A, leaving [B]. The second call returns B and leaves []. A third call
            // refills from the client data if installs are still outdated; otherwise it returns an
            // empty string.
            if (fccInstallPaths.Any() && !installPathList.Any())
            {
                _memoryCache.Remove($"{machineName}FCC_installPaths");
                _memoryCache.Add($"{machineName}FCC_installPaths", fccInstallPaths);
                installPathList = fccInstallPaths;
            }

            string fccInstallArguments = string.Empty;
            if (installPathList.Any())
            {
                string fccInstallDir = installPathList.First();
                fccInstallArguments =
                    $"--mode unattended --fcc_install_or_update fcc_update_existing --unattendedmodeui none --installdir \"{fccInstallDir}\"";

                // The list is the same object that sits in the cache, so it is trimmed in place
                // and then stored again under the same key.
                installPathList.RemoveAt(0);
                //Update pathstorage
                _memoryCache.Remove($"{machineName}FCC_installPaths");
                _memoryCache.Add($"{machineName}FCC_installPaths", installPathList);
            }
            return fccInstallArguments;
        }

        /// <summary>
        /// The second argument is sent as-is. StartBatchUpdatesForClient passes the warning text
        /// shown to the user, not an address.
        /// </summary>
        public void ShowLogOffWarningToClient(string machineName, string mailSentTo)
        {
            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("ShowLogOffWarning", machineName, mailSentTo);
        }

        /// <summary>
        /// Sends the whole FileInformationDto, and the hub method's name is the only thing that
        /// selects the targets. The try/catch only sees exceptions thrown before Invoke returns its
        /// task.
        /// </summary>
        public void InstallAll(Guid fileId)
        {
            var file = GetFileInformation(fileId);

            try
            {
                //Remote invocation
                _serverSvcToClientServiceProxy.Invoke("installAll", file);
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Beim Installieren des Setups {0} auf allen Clients ist ein Fehler aufgetreten: {1}", file.FileName, e.Message), e);
            }
        }

        /// <summary>
        /// Targets only clients whose cached status is Online and that have an older parsable
        /// version of one of the file's products. A machine can appear more than once if it matches
        /// several product entries.
        /// </summary>
        public void InstallAllWithLogOff(Guid fileId)
        {
            var file = GetFileInformation(fileId);

            var clientsOnline =
                GetUpdateableClients(file.SyratoProducts).Where(x => x.Status == ClientStatus.Online).Select(x => x.MachineName).ToArray();

            InstallClientsWithLogOff(clientsOnline, file);
        }

        public void LogOffUsers(string machineName)
        {
            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("LogOffUsers", machineName);
        }

        /// <summary>
        /// The hub is asked for the sessions, and the answer comes back later through the
        /// "notifyUserSessions" handler registered in InitServerProxyEvents.
        /// </summary>
        public void GetUserSessionsOfMachine(string machineName)
        {
            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("getUserSessions", machineName);
        }

        /// <summary>
        /// Online, updateable clients for the file's products are resolved first. The file's
        /// product list is used to choose machines; the file itself is not sent.
        /// </summary>
        public void GetUserSessionsOfFile(Guid fileId)
        {
            var file = GetFileInformation(fileId);

            var clientsOnline =
                GetUpdateableClients(file.SyratoProducts).Where(x => x.Status == ClientStatus.Online).Select(x => x.MachineName).ToArray();

            try
            {
                //Remote invocation
                _serverSvcToClientServiceProxy.Invoke("getUserSessionsOfMachines", (object)clientsOnline);
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Beim auslesen der Session aus dem File mit der Id {0} ist ein Fehler aufgetreten: {1}", fileId, e.Message), e);
            }
        }

        public void GetAllUserSessions()
        {
            try
            {
                //Remote invocation
                _serverSvcToClientServiceProxy.Invoke("getAllUserSessions");
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Beim auslesen der Session für alle ist ein Fehler aufgetreten: {0}", e.Message), e);
            }
        }

        /// <summary>
        /// Invokes the same hub method as RestartAllServices, but without the trace entry.
        /// </summary>
        public void RestartAll()
        {
            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("restartAllServices");
        }

        public void Restart(string machineName)
        {
            _log.Trace(m => m("Neustart wird ausgeführt. Parameter: {0}", machineName));

            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("restart", machineName);
        }

        public void Shutdown(string machineName)
        {
            _log.Trace(m => m("Herunterfahren wird ausgeführt. Parameter: {0}", machineName));

            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("shutdown", machineName);
        }

        public void StartVncServer(string machineName)
        {
            _log.Trace(m => m("Vnc wird gestartet. Parameter: {0}", machineName));

            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("startVncServer", machineName);
        }

        public void ChangeAllServerAddresses(string address)
        {
            try
            {
                _log.Trace(m => m("Serveradresse wird geändert. Parameter: {0}", address));

                //Remote invocation
                _serverSvcToClientServiceProxy.Invoke("changeServerAddress", address);
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Beim Ändern der Serveradresse ist ein Fehler aufgetreten: {0}", e.Message), e);
            }
        }

        public void RestartAllServices()
        {
            _log.Trace(m => m("Alle Client-Dienste werden neu gestartet"));

            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("restartAllServices");
        }

        public void RestartService(string machineName)
        {
            _log.Trace(m => m("Client-Dienst wird neu gestartet. Parameter: {0}", machineName));

            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("restartService", machineName);
        }

        public void CancelTask(string machineName)
        {
            _log.Trace(m => m("Task wird abgebrochen. Parameter: {0}", machineName));

            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("cancelTasks", machineName);
        }

        public void BroadcastMessageToClient(string user, string message)
        {
            //Remote invocation
            _serverSvcToClientServiceProxy.Invoke("broadcastMessageToClient", user, message);
        }

        public void RefreshAllClientsInfo()
        {
            //remote invocation
            _serverSvcToClientServiceProxy.Invoke("sendAllClientsInfo");
        }

        public void RefreshClientInfo(string machineName)
        {
            _serverSvcToClientServiceProxy.Invoke("sendClientInfo", machineName);
        }

        /// <summary>
        /// Starts one task per matching client without waiting. A machine listed twice gets two
        /// requests, and RefreshClientStatus catches and logs each failure.
        /// </summary>
        public void RefreshUpdateableClientsStatus(IEnumerable<string> products)
        {
            foreach (var clientToUpdate in GetUpdateableClients(products))
            {
                Task.Run(() => RefreshClientStatus(clientToUpdate.MachineName));
            }
        }

        public void RefreshInstallableClientsStatus(IEnumerable<string> products)
        {
            foreach (var clientToUpdate in GetInstallableClients(products))
            {
                Task.Run(() => RefreshClientStatus(clientToUpdate.MachineName));
            }
        }

        public void GetClientRegAsmPossible(string machineName)
        {
            _serverSvcToClientServiceProxy.Invoke("SendClientRegAsmPossible", machineName);
        }

        /// <summary>
        /// Called both by the client hub handler and from outside. It replaces this machine's entry
        /// (compared ignoring case) with a fresh timestamp, stores the list back with no expiry,
        /// and then forwards the heartbeat to the server-to-client hub.
        /// </summary>
        public void SendClientHeartbeat(string machineName)
        {
            // The watchdog (SharedComponents WatchdogInfoProvider) reads the connected clients from this entry.
            lock (_clientsLock)
            {
                // Cache entries are shared objects, and concurrent handler calls could lose
                // entries while editing this list, hence the lock.
                var connectedClients = _memoryCache.Get<List<SharedComponents_.ConnectedClients>>("ConnectedClientsHeartbeatCacheKey") ?? new List<SharedComponents_.ConnectedClients>();
                connectedClients.RemoveAll(x => x.MachineName.Equals(machineName, StringComparison.OrdinalIgnoreCase));
                connectedClients.Add(new SharedComponents_.ConnectedClients { MachineName = machineName, LastHeartbeat = DateTime.Now });
                _memoryCache.Add("ConnectedClientsHeartbeatCacheKey", connectedClients, DateTimeOffset.MaxValue);
            }

            _serverSvcToClientServiceProxy.Invoke("SendClientHeartbeat", machineName);
        }

        /// <summary>
        /// Maps Updated to Online, so after a finished update the client shows as Online. Any other
        /// status is stored unchanged. The cache lookup uses the lowercased name, so a machine
        /// missing from the cache makes client null.
        /// </summary>
        public void UpdateClientStatus(ClientWithStatus clientWithStatus)
        {
            var client = _memoryCache.Get<ClientDto>(clientWithStatus.MachineName.ToLower());

            client.Status = clientWithStatus.ClientStatus == ClientStatus.Updated
                ? ClientStatus.Online
                : clientWithStatus.ClientStatus;
            _memoryCache.Remove(client.MachineName);
            _memoryCache.Add(client.MachineName.ToLower(), client, DateTimeOffset.MaxValue);
        }

        /// <summary>
        /// Computes which store files update the given software. Each store file is expanded into
        /// one row per product name. The software list then gets adjusted, and per name only the
        /// newest version is kept for three listed publishers. Rows are joined by name, files newer
        /// than the installed version are kept, and one file per Alias remains, the highest
        /// version.
        /// </summary>
        public IEnumerable<FileInformationDto> GetAvailableUpdates(IEnumerable<SoftwareDto> softwareDtos)
        {
            var files = (from file in _fileStore.FileInformations
                         from product in file.SyratoProducts
                         select new { ProductName = product, File = file }).ToArray();
            var usedSoftwares = softwareDtos.ToList();

            // When the store holds a file with alias "Update_VCS.exe" and the software list has
            // both the first compared name and any of the four other names, the entries with the
            // first name are dropped. That software is then not offered updates of its own.
            if (files.Any(x => x.File.Alias == "Update_VCS.exe"))
            {
                if (usedSoftwares.Any(x => x.Name == "Eurotax EWM + AW-Plus"))
                {
                    if (usedSoftwares.Any(x => x.Name == "Vehicle Calculation System" ||
                                               x.Name == "Vehicle Trading System" ||
                                               x.Name == "VxS Austria, VxS Germany" ||
                                               x.Name == "Vehicle Easy System"))
                    {
                        usedSoftwares.RemoveAll(x => x.Name == "Eurotax EWM + AW-Plus");
                    }
                }
            }
            // Done after the special case here; GetAllAvailableUpdates does it before.
            usedSoftwares = UpgradeToSetupCollection(usedSoftwares);

            var softwareGroups = usedSoftwares.GroupBy(x => x.Name).ToList();
            var newestUsedSoftwares = new List<SoftwareDto>();
            foreach (var softwareGroup in softwareGroups)
            {
                try
                {
                    // For the three publisher strings, only the highest parsed version of a name
                    // counts. Example: versions 1.2 and 1.10 of one name give Version 1.10, and
                    // only that entry is compared with the store. Other publishers keep every
                    // entry of the group.
                    if (softwareGroup.Any(x => x.Publisher == "SYRATO EDV Ing. Büro GmbH" ||
                                               x.Publisher == "GCS Garage + Carrosserie System GmbH" ||
                                               x.Publisher == "EurotaxGlass's Österreich GmbH"))
                    {
                        // MaxBy yields every maximal element, so FirstOrDefault picks one of them.
                        // An unparsable version throws here, and the catch skips the whole group,
                        // so that name gets no updates.
                        var newestSoftware = MoreEnumerable.FirstOrDefault(softwareGroup.MaxBy(x => new Version(x.Version)));
                        newestUsedSoftwares.Add(newestSoftware);
                    }
                    else
                    {
                        newestUsedSoftwares.AddRange(softwareGroup.Select(s => s));
                    }
                }
                catch (Exception exception)
                {
                    _log.Trace(m => m("Fehler beim Sortieren nach Versionsnummer."), exception);
                }
            }

            // ToVersionWithoutUndefined is applied to the installed version before comparing it
            // with FileVersionComputed. A parse failure in this query surfaces when the result is
            // materialized.
            var usedSoftwareAndUpdate = from softwares in files
                                        join usedSoftware in newestUsedSoftwares on softwares.ProductName equals usedSoftware.Name
                                        where softwares.File.FileVersionComputed > new Version(usedSoftware.Version).ToVersionWithoutUndefined()
                                        select softwares.File;

            // Example: installed 2.0, and the store has alias X at 2.1 and 2.3 for that product.
            // Both pass the filter, and grouping by Alias keeps only 2.3.
            var resultValue = from usedSoftwareAndNewerUpdates in
                                  usedSoftwareAndUpdate.GroupBy(x => x.Alias, (key, fileInformationDtos) =>
                                      MoreEnumerable.First(fileInformationDtos.MaxBy(x => x.FileVersionComputed)))
                              select usedSoftwareAndNewerUpdates;

            // ToArray runs the deferred queries now, against the current file store, rather than
            // when the caller enumerates.
            return resultValue.ToArray();
        }

        /// <summary>
        /// Same pipeline as GetAvailableUpdates, with these differences. The setup-collection merge
        /// happens before the special case, and names containing the connector string are
        /// normalized. Products granted by the license are added, and every entry of a name is
        /// compared, not just the newest.
        /// </summary>
        public IEnumerable<FileInformationDto> GetAllAvailableUpdates(IEnumerable<SoftwareDto> softwareDtos)
        {
            var files = (from file in _fileStore.FileInformations
                         from product in file.SyratoProducts
                         select new { ProductName = product, File = file }).ToArray();
            var usedSoftwares = softwareDtos.ToList();

            usedSoftwares = UpgradeToSetupCollection(usedSoftwares);

            if (files.Any(x => x.File.Alias == "Update_VCS.exe"))
            {
                if (usedSoftwares.Any(x => x.Name == "Eurotax EWM + AW-Plus"))
                {
                    if (usedSoftwares.Any(x => x.Name == "Vehicle Calculation System" ||
                                               x.Name == "Vehicle Trading System" ||
                                               x.Name == "VxS Austria, VxS Germany" ||
                                               x.Name == "Vehicle Easy System"))
                    {
                        usedSoftwares.RemoveAll(x => x.Name == "Eurotax EWM + AW-Plus");
                    }
                }
            }

            // The name is rewritten on the SoftwareDto objects themselves, which come from the
            // caller's sequence. The join then matches the store's exact product name.
            usedSoftwares.ForEach(x =>
            {
                if (x.Name.Contains("Fiskal Cloud Connector"))
                {
                    x.Name = "Fiskal Cloud Connector";
                }
            });

            // Adds licensed but uninstalled products with version 0.1. Any store file for them
            // with a higher version is then offered as an update.
            usedSoftwares = AddLicenseBasedUpdates(usedSoftwares);

            var usedSoftwareAndUpdate = from softwares in files
                                        join usedSoftware in usedSoftwares on softwares.ProductName equals usedSoftware.Name
                                        where softwares.File.FileVersionComputed > new Version(usedSoftware.Version).ToVersionWithoutUndefined()
                                        select softwares.File;

            var resultValue = from usedSoftwareAndNewerUpdates in
                                  usedSoftwareAndUpdate.GroupBy(x => x.Alias, (key, fileInformationDtos) =>
                                      MoreEnumerable.First(fileInformationDtos.MaxBy(x => x.FileVersionComputed)))
                              select usedSoftwareAndNewerUpdates;
            return resultValue.ToArray();
        }

        /// <summary>
        /// Adds entries to the given list and returns that same list. A product is added only when
        /// no entry has exactly its ApplicationName, so a product is never added twice.
        /// </summary>
        private List<SoftwareDto> AddLicenseBasedUpdates(List<SoftwareDto> softwares)
        {
            foreach (SyratoProductInfo syratoProductInfo in _productInfoManager.GetSyratoProductsProvidedByLicense())
            {
                //Das Produkt ist nicht in der Liste der zu aktualisierenden Produkte
                //Wird aber durch die SYRATO-Lizenz bereitgestellt
                //Muss zur Liste der zu aktualisierenden Produkte hinzugefügt werden
                if (!softwares.Any(x => x.Name == syratoProductInfo.ApplicationName))
                {
                    softwares.Add(new SoftwareDto()
                    {
                        Publisher = "SYRATO EDV Ing. Büro GmbH",
                        Name = syratoProductInfo.ApplicationName,
                        Version = "0.1"
                    });
                }
            }

            return softwares;
        }

        private List<SoftwareDto> UpgradeToSetupCollection(List<SoftwareDto> usedSoftwares)
        {
            if (usedSoftwares.Any(x => x.Name == "BusinessServicesHost" || x.Name == "KMG" || x.Name == "Picture Service" || x.Name == "KSA"))
            {
                usedSoftwares.Add(new SoftwareDto
                {
                    Name = "API-Setup",
                    Version = "1.0.0.0",
                    Publisher = "SYRATO EDV Ing. Büro GmbH"
                });

                //Remove exclusive Setup Software
                usedSoftwares.RemoveAll(x => x.Name == "BusinessServicesHost" || x.Name == "KMG" || x.Name == "Picture Service" || x.Name == "KSA");
            }

            return usedSoftwares;
        }

        [SuppressMessage("ReSharper", "CSharpWarnings::CS1591")]
        public ClientExtendedDto GetClientDetails(string machineName)
        {
            // Only Client is set, and it is null for an unknown machine; Updates stays unset here.
            // NotifyClientToServerApp builds the full extended object instead.
            var client = _memoryCache.Get<ClientDto>(machineName.ToLower());

            return new ClientExtendedDto
            {
                Client = client
            };
        }

        /// <summary>
        /// Returns the cached ClientDto instances themselves. It writes both flags onto them from
        /// their own cache entries, which last 7 days; a missing flag entry reads as false.
        /// </summary>
        public IEnumerable<ClientDto> GetClients()
        {
            var allClientNames = _memoryCache.Get<List<string>>("clientNames");

            var allClients = new List<ClientDto>();

            foreach (var clientName in allClientNames)
            {
                var client = _memoryCache.Get<ClientDto>(clientName.ToLower());
                client.DriveHasEnoughFreeSpace = _memoryCache.Get<bool>("DriveHasEnoughFreeSpace" + client.MachineName.ToLower());
                client.MachineWasRebootedRecently = _memoryCache.Get<bool>("MachineWasRebootedRecently" + client.MachineName.ToLower());

                allClients.Add(client);
            }

            return allClients;
        }

        /// <summary>
        /// Persists through the command processor first, then caches the same object under the
        /// lowercased name with no expiry. A new name is appended to the cached names list in its
        /// original casing.
        /// </summary>
        public void UpdateClient(ClientDto client)
        {
            _commandProcessor.Process(new AddOrUpdateClientCommand(client));

            _memoryCache.Add(client.MachineName.ToLower(), client, DateTimeOffset.MaxValue);

            //cache client name
            var allClientNames = _memoryCache.Get<List<string>>("clientNames");
            // Compared ignoring case, so "PC1" and "pc1" count as one client and the names list
            // holds no duplicates.
            var isNew = allClientNames.All(x => !x.Equals(client.MachineName, StringComparison.OrdinalIgnoreCase));
            if (isNew)
            {
                allClientNames.Add(client.MachineName);
                _memoryCache.Add("clientNames", allClientNames, DateTimeOffset.MaxValue);
            }
        }

        /// <summary>
        /// Builds the connection, wires connection events, and creates both hub proxies with their
        /// handlers. All of this happens before Start, because SignalR client hub proxies must
        /// exist before the connection starts.
        /// </summary>
        public void InitSignalRProxy()
        {
            _hubConnection = new HubConnection(ServiceAddresses.SignalRServerUri.ToString())
            {
                TransportConnectTimeout = TimeSpan.FromMinutes(2),
                DeadlockErrorTimeout = TimeSpan.FromMinutes(2)
            };
            _hubConnection.Closed += ConnectionClosed;
            _hubConnection.Reconnected += ConnectionReconnected;
            _hubConnection.Error += ConnectionOnError;
            _hubConnection.Reconnecting += ConnectionOnReconnecting;
            _hubConnection.StateChanged += ConnectionOnStateChanged;
            _hubConnection.ConnectionSlow += ConnectionSlowDetected;
            // Replacing the static proxy also affects other instances that use it.
            _serverSvcToClientServiceProxy = _hubConnection.CreateHubProxy("ServerSvcToClientSvcHub");
            InitServerProxyEvents();

            _clientSvcToServerSvcProxy = _hubConnection.CreateHubProxy("ClientSvcToServerSvcHub");
            InitClientProxyEvents();

            // Adds a process-wide callback that accepts only certificates with no policy errors
            // (once, also when the proxy is built again after a lost connection).
            ServicePointManager.ServerCertificateValidationCallback -= ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallback;

            _log.Info(m => m("Baue Verbindung zum SignalR-Server auf ..."));

            // The task from Start is not awaited, so the following log line only means the start
            // was requested. Registration with the hub happens later, when the state changes to
            // Connected.
            _hubConnection.Start();

            _log.Info(m => m("Verbindungsaufbau zum SignalR-Server abgeschlossen."));
        }

        private void ConnectionSlowDetected()
        {
            _log.Warn(m => m("SignalR meldet langsame Verbindung"));
        }

        public void RemoveClient(string machineName)
        {
            _memoryCache.Remove(machineName.ToLower());
        }

        private bool ServerCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslpolicyerrors)
        {
            return sslpolicyerrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Each name must match the message a client service sends, and the generic type arguments
        /// must match the order and types of its arguments. "SendClientStatus" is also registered
        /// on the other proxy with the same handler.
        /// </summary>
        private void InitClientProxyEvents()
        {
            _clientSvcToServerSvcProxy.On<bool, string>("SendClientRegAsmPossible", NotifySendClientRegAsmPossible);
            _clientSvcToServerSvcProxy.On<string>("SendClientHeartbeat", SendClientHeartbeat);
            _clientSvcToServerSvcProxy.On<ClientDto>("SendClient", NotifyClientToServerApp);
            _clientSvcToServerSvcProxy.On<TaskEventRecordDto>("TaskEventRecordWritten", NotifyTaskEventRecordWrittenToServerApp);
            _clientSvcToServerSvcProxy.On<string, string>("BroadcastMessageToServer", BroadcastMessageToServer);
            _clientSvcToServerSvcProxy.On<ClientWithStatus>("SendClientStatus", NotifyClientsStatusToServerApp);
            _clientSvcToServerSvcProxy.On<AdminUserUsageInfo>("SendAdminUserUsageInfo", SendAdminUserUsageInfoToOls);
            _clientSvcToServerSvcProxy.On<IEnumerable<SoftwareDto>, string>("SendInstalledSyratoSoftwares", NotifyInstalledSoftwaresToServerApp);
        }

        /// <summary>
        /// Every forward creates a new channel from the shared factory. Here a failure is not
        /// caught, so it propagates out of the handler.
        /// </summary>
        private void NotifySendClientRegAsmPossible(bool regAsmPossible, string machineName)
        {
            _log.Trace(m => m("Client {0} meldet RegAsmPossible: {1}", machineName, regAsmPossible));

            ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendClientRegAsmPossible(regAsmPossible, machineName));
        }

        /// <summary>
        /// EndpointNotFoundException is swallowed without logging, which covers the management app
        /// not running; other failures are logged as warnings.
        /// </summary>
        private void NotifyInstalledSoftwaresToServerApp(IEnumerable<SoftwareDto> software, string machineName)
        {
            try
            {
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendClientSoftware(software, machineName));
            }
            catch (EndpointNotFoundException) { }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// When the machine is not cached or has no log list, the null-conditional calls skip the
        /// cache step. The record is still written and forwarded.
        /// </summary>
        private void NotifyTaskEventRecordWrittenToServerApp(TaskEventRecordDto taskEventRecordDto)
        {
            try
            {
                // Wie über WCF (ServerSvcCore.TaskEventRecordWritten): ins Client-Log, das GetLog liest, und in die Datenbank.
                _memoryCache.Get<ClientDto>(taskEventRecordDto.MachineName.ToLower())?.TaskEventLog?.Add(taskEventRecordDto);
                _commandProcessor.Process(new AddOrUpdateTaskEventRecordCommand(taskEventRecordDto));
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.TaskEventRecordWritten(taskEventRecordDto.MachineName));
            }
            catch (EndpointNotFoundException) { }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Fills in the two ids from GetOsaSellezoIds before transmitting. Any failure, including
        /// in the id lookup, is only logged.
        /// </summary>
        private void SendAdminUserUsageInfoToOls(AdminUserUsageInfo adminUserUsageInfo)
        {
            try
            {
                _log.Trace(m => m("Sellezo Admin User Verwendung Informationen werden nach OLS gesendet"));

                var osaSellezoIds = GetOsaSellezoIds();
                adminUserUsageInfo.OsaId = osaSellezoIds.OsaId;
                adminUserUsageInfo.SellezoId = osaSellezoIds.SellezoId;

                _onlineLicenseServiceSellezo.TransmitAdminUserUsageInfo(adminUserUsageInfo);
            }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }
        }

        private void BroadcastMessageToServer(string user, string message)
        {
            try
            {
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.BroadcastMessageToServer(user, message));
            }
            catch (EndpointNotFoundException) { }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Reads both ids from the _evsaNex instance on every call, nothing is cached here.
        /// </summary>
        public OsaSellezoDto GetOsaSellezoIds()
        {
            var osaId = _evsaNex.OsaId;
            var sellezoId = _evsaNex.SellezoId;
            return new OsaSellezoDto(osaId, sellezoId);
        }

        /// <summary>
        /// Handles a full client report in this order: persist and cache the client, cache two
        /// flags for 7 days, and send to the license service at most three times per hour. It then
        /// forwards the client with its available updates to the management app, and finally may
        /// start a self-update or client update.
        /// </summary>
        private void NotifyClientToServerApp(ClientDto client)
        {
            _log.Trace(m => m("{0} wird in der SELLEZO DB aktualisiert", client.MachineName));

            UpdateClient(client);

            _memoryCache.Add("DriveHasEnoughFreeSpace" + client.MachineName.ToLower(), client.DriveHasEnoughFreeSpace, TimeSpan.FromDays(7));
            _memoryCache.Add("MachineWasRebootedRecently" + client.MachineName.ToLower(), client.MachineWasRebootedRecently, TimeSpan.FromDays(7));

            /* CacheAccessCounter ist hier bewusst nicht gelockt, weil es sonst bei vielen gleichzeitigen Verbindungen passieren kann,
             * dass hier ein Deadlock entsteht */
            var cacheTimeout = DateTimeOffset.Now.AddHours(1);

            // GetOrAdd keeps the counter created by the first report. Its entry expires one hour
            // after creation, and the timeout computed on later calls is unused. Example: reports
            // one to three in that hour count 1, 2, 3 and pass the check, while the fourth counts
            // 4 and is skipped until the entry expires.
            var accCtr = _memoryCache.GetOrAdd("transmitCounter" + client.MachineName.ToLower(), () => new CacheAccessCounter()
            {
                DateTimeOffset = cacheTimeout
            }, cacheTimeout);
            accCtr.CountUp();

            if (accCtr.Count < 4)
            {
                _log.Trace(m => m("{0}-Informationen werden nach OLS gesendet", client.MachineName));

                var osaSellezoIds = GetOsaSellezoIds();
                var clientWithOsa = new ClientWithOsa
                {
                    Client = client,
                    OsaSellezoDto = osaSellezoIds
                };
                _onlineLicenseServiceSellezo.TransmitClientWithOsa(clientWithOsa);

                _log.Trace(m => m("{0}-Informationen erfolgreich nach OLS gesendet", client.MachineName));
            }

            // Updates are computed from the software the client just reported, not from older
            // cached data.
            var availableUpdatesResult = GetAvailableUpdates(client.Software);
            var clientExtendedDto = new ClientExtendedDto
            {
                Client = client,
                Updates = availableUpdatesResult
            };

            try
            {
                // The management app's failure to receive the report does not stop the update step
                // below.
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendClient(clientExtendedDto));
            }
            catch (EndpointNotFoundException) { }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }

            // Runs UpdateSellezoClient only when UpdateSellezoServer returns false, so the server machine
            // never gets both its own server setup and a client setup from the same report.
            if (accCtr.Count < 4 && !UpdateSellezoServer(client))
            {
                UpdateSellezoClient(client);
            }
        }

        /// <summary>
        /// True only if the client sent a version, the machine name matches this host exactly, and
        /// InstallNewestVersionOnSelfIfNewerAsCurrent started an install.
        /// </summary>
        private bool UpdateSellezoServer(ClientDto client)
        {
            return client.ClientVersion != default(Version) && client.MachineName == _serverMachineName &&
                   InstallNewestVersionOnSelfIfNewerAsCurrent(client);
        }

        /// <summary>
        /// If the store's newest server setup is newer than the running server, it is installed
        /// through the normal hub "install" call to this machine's client service, and the method
        /// returns true. Otherwise a version mismatch between server and client service on this
        /// machine restarts that client service, and the method returns false.
        /// </summary>
        private bool InstallNewestVersionOnSelfIfNewerAsCurrent(ClientDto client)
        {
            var fileInformationDto = _fileStore.GetNewestSellezoServerInStore();
            if (fileInformationDto != null && fileInformationDto.FileVersionComputed > _autoUpdateManager.CurrentServerVersion)
            {
                _log.Debug(m => m("Call Install from {0}", "InstallNewestVersionOnSelfIfNewerAsCurrent"));
                Install(client.MachineName, fileInformationDto.Id);
                return true;
            }
            
            if (_autoUpdateManager.CurrentServerVersion != client.ClientVersion)
            {
                _log.Error(m => m("SELLEZO Server Service Versionsnummer {0} unterscheidet sich von der SELLEZO Client Service Versionsnummer! {1}",
                          _autoUpdateManager.CurrentServerVersion, client.ClientVersion));
                RestartService(client.MachineName);
            }
            return false;
        }

        /// <summary>
        /// If the store holds no client setup, one download is attempted and the store is read
        /// again. The setup is installed only if it is newer than the version the client reported.
        /// A client with no version is left alone.
        /// </summary>
        private void UpdateSellezoClient(ClientDto client)
        {
            var newestSellezoClientFromStore = _fileStore.GetNewestSellezoClientInStore();

            if (newestSellezoClientFromStore == null)
            {
                _autoUpdateManager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                newestSellezoClientFromStore = _fileStore.GetNewestSellezoClientInStore();
            }

            if (newestSellezoClientFromStore != null)
            {
                if (client?.ClientVersion != null && (newestSellezoClientFromStore.FileVersionComputed > client.ClientVersion))
                {
                    _log.Debug(m => m("Call Install from {0}, Store Version {1}, Client Version {2}", "UpdateSellezoClient", newestSellezoClientFromStore.FileVersionComputed, client.ClientVersion));
                    Install(client.MachineName, newestSellezoClientFromStore.Id);
                }
            }
        }

        /// <summary>
        /// A null products list means every store product. Installed versions that fail
        /// Version.TryParse are skipped instead of throwing. A machine is listed once per matching
        /// pair of store product and installed software, so it can appear several times.
        /// </summary>
        private IEnumerable<UpdateableClientDto> GetUpdateableClients(IEnumerable<string> products)
        {
            var files = from file in _fileStore.FileInformations
                        from product in file.SyratoProducts
                        select new { ProductName = product, Version = file.FileVersionComputed };
            var filePackets = from packet in files
                              where products?.Contains(packet.ProductName) ?? true
                              select packet;

            var clientsWithSoftware = from client in GetClients()
                                      from soft in client.Software
                                      select new { soft.Name, soft.Version, Client = client };
            var clientsToChange = from filePacket in filePackets.ToArray()
                                  join clients in clientsWithSoftware on filePacket.ProductName equals clients.Name
                                  where Version.TryParse(clients.Version, out var installed) && filePacket.Version > installed.ToVersionWithoutUndefined()
                                  select new UpdateableClientDto
                                  {
                                      MachineName = clients.Client.MachineName,
                                      IpAddress = clients.Client.Network?.IpAddress ?? " ",
                                      Status = clients.Client.Status,
                                      Version = clients.Version
                                  };

            return clientsToChange.ToArray();
        }

        /// <summary>
        /// Returns clients that have none of the selected products installed, matched by exact
        /// name. Example: products ["A"] excludes a machine listing "A", while products null checks
        /// against every store product name.
        /// </summary>
        public IEnumerable<InstallableClientDto> GetInstallableClients(IEnumerable<string> products)
        {
            var productNames = from file in _fileStore.FileInformations
                               from product in file.SyratoProducts
                               where products?.Contains(product) ?? true
                               select product;
            var clients = from client in GetClients()
                          where !client.Software.Join(productNames.ToArray(), s => s.Name, p => p,
                              (s, p) => s).Any()
                          select new InstallableClientDto
                          {
                              MachineName = client.MachineName,
                              IpAddress = client.Network?.IpAddress ?? " ",
                              Status = client.Status
                          };
            return clients.ToArray();
        }

        /// <summary>
        /// Status reports come in on both proxies and go to the same handler. Session replies for
        /// log-off and for plain queries also share one handler.
        /// </summary>
        private void InitServerProxyEvents()
        {
            _serverSvcToClientServiceProxy.On<ClientWithStatus>("SendClientStatus", NotifyClientsStatusToServerApp);
            _serverSvcToClientServiceProxy.On<IReadOnlyList<UserAccountWithConnectionState>, string>("notifyLogOffUsers", NotifyUserSessionsToServerApp);
            _serverSvcToClientServiceProxy.On<IReadOnlyList<UserAccountWithConnectionState>, string>("notifyUserSessions", NotifyUserSessionsToServerApp);
            _serverSvcToClientServiceProxy.On<bool, string>("NotifyRestartService", NotifyRestartService);
        }

        private void NotifyRestartService(bool serverRestartResult, string machineName)
        {
            try
            {
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendServiceRestartResult(serverRestartResult, machineName));
            }
            catch (EndpointNotFoundException)
            {
            }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Acknowledges the report with a heartbeat call and updates the cached status. An Online
        /// report can then start a pending batch. The report goes to the protocol event and the
        /// management app, and a terminal status moves the batch to its next file.
        /// </summary>
        private void NotifyClientsStatusToServerApp(ClientWithStatus clientWithStatus)
        {
            _log.Debug(m => m("Client {0} meldet Status {1}", clientWithStatus.MachineName, clientWithStatus.ClientStatus.GetEnumDescription()));

            _serverSvcToClientServiceProxy.Invoke("sendClientHeartbeat", clientWithStatus.MachineName);

            UpdateClientStatus(clientWithStatus);

            if (clientWithStatus.ClientStatus == ClientStatus.Online)
            {
                // These batch counters are set outside this class. A missing entry reads as zero,
                // and that blocks the start.
                var batchCount = _memoryCache.Get<int>("BatchUpdates" + clientWithStatus.MachineName.ToLower() + "count");
                var remainingCount = _memoryCache.Get<int>("BatchUpdates" + clientWithStatus.MachineName.ToLower() + "remainingCount");

                // Equal counts mean no batch step has run yet, because each step lowers the
                // remaining count by one. Later Online reports therefore do not restart a running
                // batch.
                if (batchCount == remainingCount && batchCount > 0)
                {
                    CheckForBatchUpdates(clientWithStatus);
                }
            }

            try
            {
                var protocolDto = new ProtocolDto
                {
                    TimeStamp = DateTime.Now,
                    ProcessName = clientWithStatus.Process,
                    Status = clientWithStatus.ClientStatus,
                    MachineName = clientWithStatus.MachineName
                };

                ProtocolEntryWritten?.Invoke(this, new ProtocolEntryWrittenArgs { ProtocolDto = protocolDto });
                // A management app that is not running (no pipe: EndpointNotFoundException, under Mono a refused socket)
                // or failing does not stop the batch step below.
                try
                {
                    ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendClientStatus(clientWithStatus));
                }
                catch (Exception e)
                {
                    if (!(e is EndpointNotFoundException)) _log.Warn(m => m(e.Message), e);
                }

                // These four statuses end the current install, so the next file of the batch, or
                // the closing mail, follows.
                if (clientWithStatus.ClientStatus == ClientStatus.Updated ||
                    clientWithStatus.ClientStatus == ClientStatus.UpdateFailed ||
                    clientWithStatus.ClientStatus == ClientStatus.Cancelled ||
                    clientWithStatus.ClientStatus == ClientStatus.TimeOut)
                {
                    CheckForBatchUpdates(clientWithStatus);
                }
            }
            catch (EndpointNotFoundException)
            {
            }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Marks the machine for a closing mail for 7 days and picks the recipient: the updates
        /// address, or the general address if that is blank. The user gets a warning text that
        /// names the recipient or says none is set, and a one-shot timer then runs
        /// InstallWithLogOff for the first file.
        /// </summary>
        private void StartBatchUpdatesForClient(ClientWithStatus clientWithStatus, Guid updateFileId)
        {
            _memoryCache.Add(clientWithStatus.MachineName + "NeedsUpdatesFinishedMail", true, TimeSpan.FromDays(7));

            var emailTo = _queryProcessor.Process(new GetUpdatesEmailQuery());

            if (string.IsNullOrWhiteSpace(emailTo))
            {
                emailTo = _queryProcessor.Process(new GetEmailQuery());
            }

            //Und alles zusammensetzen
            var customerMailMessage = string.IsNullOrWhiteSpace(emailTo) ?
                "Es ist keine E-Mail Adresse zur Benachrichtigung hinterlegt" :
                ("Wenn der Client die Updates abgeschlossen hat und wieder verwendet werden kann, wird eine E-Mail an folgende Adresse gesendet:\n " + emailTo);

            //Client zur Sicherheit 2 Minuten nach Aufforderung sperren!
            ShowLogOffWarningToClient(clientWithStatus.MachineName, customerMailMessage);

            // AutoReset false makes it fire once. The handler is attached right after Enabled is
            // set, long before the first elapse. The timer is referenced only by its own event.
            var timer = new Timer(TimeSpan.FromMinutes(2).TotalMilliseconds)
            {
                Enabled = true,
                AutoReset = false
            };
            timer.Elapsed += (o, args) => InstallWithLogOff(clientWithStatus.MachineName, updateFileId);
        }

        /// <summary>
        /// Returns false without sending when both configured addresses are blank. A malformed
        /// address makes MailAddressCollection.Add throw FormatException, and the exception reaches
        /// the caller.
        /// </summary>
        public bool SendUpdateNotificationEmail(string mailBody)
        {
            var emailTo = _queryProcessor.Process(new GetUpdatesEmailQuery());
            if (string.IsNullOrWhiteSpace(emailTo))
            {
                emailTo = _queryProcessor.Process(new GetEmailQuery());
            }

            if (string.IsNullOrWhiteSpace(emailTo))
            {
                return false;
            }

            var mailClient = new MailClient();
            var result = new MailMessage
            {
                From = new MailAddress("updateinfo@updates.example"),
                Sender = new MailAddress("updateinfo@updates.example"),
                Subject = "Info zum aktuellen Update",
                Body = mailBody
            };
            result.To.Add(emailTo);
            mailClient.SendMail(result);
            return true;
        }

        /// <summary>
        /// Runs one batch step per call: it takes the first remaining file, stores the rest, lowers
        /// the remaining count and removes the scheduled-update record. The first step warns the
        /// user and delays the install; later steps install at once. With nothing left, it clears
        /// the count and may send the closing mail.
        /// </summary>
        private void CheckForBatchUpdates(ClientWithStatus clientWithStatus)
        {
            try
            {
                var fileIds = _memoryCache.Get<List<Guid>>("BatchUpdates" + clientWithStatus.MachineName.ToLower());
                var batchCount = _memoryCache.Get<int>("BatchUpdates" + clientWithStatus.MachineName.ToLower() + "count");

                // The list entry is removed before the checks and stored again only when files
                // remain. The last step therefore leaves no list, and the next call takes the
                // finishing branch.
                _memoryCache.Remove("BatchUpdates" + clientWithStatus.MachineName.ToLower());

                var remainingCount = _memoryCache.Get<int>("BatchUpdates" + clientWithStatus.MachineName.ToLower() + "remainingCount");
                _memoryCache.Remove("BatchUpdates" + clientWithStatus.MachineName.ToLower() + "remainingCount");

                if (fileIds == null || !fileIds.Any())
                {
                    _memoryCache.Remove("BatchUpdates" + clientWithStatus.MachineName.ToLower() + "count");
                    if (_memoryCache.Get<bool>(clientWithStatus.MachineName + "NeedsUpdatesFinishedMail"))
                    {
                        var mailBody = "SYRATO Software Aktualisierungen auf der Arbeitsstation " + clientWithStatus.MachineName +
                                       " wurden abgeschlossen. " + Environment.NewLine + " ";
                        SendUpdateNotificationEmail(mailBody);
                    }

                    return;
                }

                // Example batch [a, b, c] with count 3 and remaining 3. Step one stores remaining
                // 2 and list [b, c] and schedules a. The next terminal report installs b
                // (remaining 1, list [c]), the next installs c (remaining 0, no list), and the one
                // after that sends the mail. The 40-minute expiry ends a stalled batch the same
                // way.
                _memoryCache.Add("BatchUpdates" + clientWithStatus.MachineName.ToLower() + "remainingCount", remainingCount - 1, TimeSpan.FromMinutes(40));

                var fileId = fileIds.FirstOrDefault();
                var newFileIds = fileIds.ToList();
                newFileIds.RemoveAt(0);

                _commandProcessor.Process(new RemoveClientScheduledUpdateCommand(clientWithStatus.MachineName, fileId));

                if (newFileIds.Any())
                {
                    _memoryCache.Add("BatchUpdates" + clientWithStatus.MachineName.ToLower(), newFileIds, TimeSpan.FromMinutes(40));
                }

                // A full list means this is the first step, so StartBatchUpdatesForClient shows
                // the warning and delays the install.
                if (fileIds.Count == batchCount)
                {
                    //Erste Aktualisierung im Batch
                    StartBatchUpdatesForClient(clientWithStatus, fileId);
                }
                else
                {
                    //Current Install from Batch
                    Install(clientWithStatus.MachineName, fileId);
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        private void NotifyUserSessionsToServerApp(IReadOnlyList<UserAccountWithConnectionState> userAccountWithConnectionStates, string machineName)
        {
            try
            {
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendUserSessions(userAccountWithConnectionStates, machineName));
            }
            catch (EndpointNotFoundException)
            {
            }
            catch (Exception e)
            {
                _log.Warn(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Every time the connection reaches Connected, including after a reconnect, this host
        /// registers itself with the hub under its host name.
        /// </summary>
        private void ConnectionOnStateChanged(StateChange obj)
        {
            var machineName = Dns.GetHostName();
            switch (obj.NewState)
            {
                case ConnectionState.Connected:
                    _serverSvcToClientServiceProxy.Invoke("RegisterServerSvc", machineName);
                    _log.Debug(m => m("{0} is connected to Signal-R", machineName));

                    break;
                case ConnectionState.Connecting:
                    _log.Debug(x => x("Connecting to Signal-R"));
                    break;
                case ConnectionState.Reconnecting:
                    _log.Debug(x => x("Reconnecting to Signal-R"));
                    break;
                case ConnectionState.Disconnected:
                    _log.Debug(x => x("{0} is disconnected from Signal-R", machineName));
                    break;
                default:
                    break;
            }
        }

        private void ConnectionOnReconnecting()
        {
            _log.Info(m => m("ServerSvc reconnecting to SignalR-Server"));
        }

        private void ConnectionOnError(Exception obj)
        {
            _log.Warn(m => m(obj.Message), obj);
        }

        private void ConnectionReconnected()
        {
            _log.Info(m => m("ServerSvc reconnected to SignalR-Server"));
        }

        /// <summary>
        /// Only a close that recorded LastError triggers a rebuild. InitSignalRProxy then creates a
        /// new connection, proxies and handlers. A close without an error, as after Stop, stays
        /// closed.
        /// </summary>
        private void ConnectionClosed()
        {
            var lastError = _hubConnection.LastError;
            if (lastError != null)
            {
                _log.Warn(m => m("Lost connection to SignalR-Server of ServerSvc"), lastError);
                _log.Info(m => m("Trying to reconnect."));

                _hubConnection.Dispose();
                InitSignalRProxy();
            }
        }

        /// <summary>
        /// Sends the machine list and the file in one hub call. The catch logs only exceptions
        /// thrown before Invoke returns.
        /// </summary>
        private void InstallClientsWithLogOff(IEnumerable<string> clients, FileInformationDto file)
        {
            try
            {
                _serverSvcToClientServiceProxy.Invoke("installClientsWithLogOff", clients, file);
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Beim Installieren mit Ausloggen des Setups {0} ist ein Fehler aufgetreten: {1}", file.FileName, e.Message), e);
            }
        }

        private void Install(string machineName, FileInformationDto fileInfo)
        {
            _log.Trace(m => m("Installation wird ausgeführt. Parameter: {0}, {1}, {2}", machineName, fileInfo.Id, fileInfo.Parameters));

            _serverSvcToClientServiceProxy.Invoke("install", machineName, fileInfo);
        }

        /// <summary>
        /// Reuses the multi-machine log-off install hub method with a one-element list.
        /// </summary>
        private void InstallWithLogOff(string machineName, FileInformationDto fileInfo)
        {
            _log.Trace(m => m("Installation wird ausgeführt. Parameter: {0}, {1}, {2}", machineName, fileInfo.Id, fileInfo.Parameters));

            _serverSvcToClientServiceProxy.Invoke("installClientsWithLogOff", new List<string> { machineName }, fileInfo);
        }

        /// <summary>
        /// The typed Invoke's task is not awaited and its result is not read. The catch therefore
        /// logs only synchronous failures, such as a null proxy.
        /// </summary>
        private void RefreshClientStatus(string machineName)
        {
            try
            {
                _log.Trace(m => m("Status für Client {0} wird abgerufen.", machineName));
                _serverSvcToClientServiceProxy.Invoke<ClientStatus>("getStatus", machineName);
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Throws ObjectNotFoundException for an unknown id. When the entry exists but its file is
        /// not on disk, the id is removed from the store and FileNotFoundException is thrown.
        /// </summary>
        private FileInformationDto GetFileInformation(Guid id)
        {
            var file = _fileStore.FileInformations.FirstOrDefault(x => x.Id == id);

            if (file == null)
            {
                throw new ObjectNotFoundException($"FileInfo nicht gefunden. (ID = {id})");
            }

            if (!_fileStore.ExistsPhysical(id))
            {
                _fileStore.Remove(id);
                throw new System.IO.FileNotFoundException(file.FileName + " konnte nicht gefunden werden und wurde vollständig entfernt.");
            }
            return file;
        }

        /// <summary>
        /// Per-machine report counter kept in the cache. The lock makes concurrent increments of
        /// Count atomic. Count only grows, and it starts again from zero only when the cache entry
        /// expires and GetOrAdd creates a new counter.
        /// </summary>
        private class CacheAccessCounter
        {
            private readonly object _cacheLock = new object();

            public int Count { get; private set; }

            public DateTimeOffset DateTimeOffset { get; set; }

            public void CountUp()
            {
                lock (_cacheLock)
                {
                    Count++;
                }
            }
        }
    }
}
