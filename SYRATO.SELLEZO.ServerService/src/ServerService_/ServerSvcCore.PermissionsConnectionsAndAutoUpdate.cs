/*
 * Handles the server side of client connections, role permissions, users and automatic updates,
 * mostly by handing work to the query and command processors or making WCF calls back to clients
 * and the server app. Client channel factories are kept per machine name in
 * _clientChannelFactories, guarded by _clientChannelFactoriesLock. Reported clients are cached in
 * _memoryCache under their lower-cased machine name, alongside a "clientNames" list. Status
 * changes flow through UpdateClientStatusAndNotifyWebsites to SignalR and the server app.
 * SendClient is also the point where version checks decide whether this server updates itself or
 * installs a newer setup on the reporting client.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SYRATO.SELLEZO.SharedContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using LazyCache;
using MoreLinq;
using IServerSvcToServerApp = SYRATO.SELLEZO.OperationContracts_.Server.IServerSvcToServerApp;
using IServerSvcToClientSvc = SYRATO.SELLEZO.OperationContracts_.Server.IServerSvcToClientSvc;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using System.Net;
namespace SYRATO.SELLEZO.ServerService_
{
    public partial class ServerSvcCore : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration, ISvcHostToSvc
    {
        public IEnumerable<ApplicationDto> GetApplications()
        {
            // Collects the application id of every known permission; an application with several
            // permissions appears several times here.
            var appIds = GetPermissions().Select(p => p.ApplicationId).ToArray();

            // The inner join keeps only products whose ApplicationId occurs in appIds, producing
            // one row per matching permission. DistinctBy then reduces these to one ApplicationDto
            // per application, so an application with five permissions is listed once.
            var applications = _productInfoManager
                .GetSyratoProducts()
                .Join(appIds, x => x.ApplicationId, y => y, (x, y) => new ApplicationDto() { Id = x.ApplicationId, Name = x.ApplicationName })
                .DistinctBy(x => x.Id)
                .ToArray();

            return applications;
        }

        public IEnumerable<RolePermissionDto> GetRolePermissions(RoleDto role, ApplicationDto application)
        {
            // Stored grants for this role and application; permissions without a stored grant are
            // absent from this result.
            var rolePermissions = _queryProcessor.Process(new RolePermissionsByRoleAndApplicationQuery(role, application));
            // Builds one row per permission of the application, with IsGranted preset from the
            // permission's DefaultValue. The MoreLinq LeftJoin keeps that default row when no
            // stored grant matches its PermissionId and replaces it with the stored row when one
            // does. The result is sorted by Path.
            var r = GetPermissions()
                .Where(p => p.ApplicationId == application.Id)
                .Select(p => new RolePermissionDto { PermissionId = p.Id, PermissionName = p.Name, Path = p.Path, IsGranted = p.DefaultValue })
                .ToArray()
                .LeftJoin(rolePermissions, key => key.PermissionId, key => key.PermissionId, left => left, (left, right) => right)
                .OrderBy(x => x.Path)
                .ToArray();

            return r;
        }

        public void UpdateRolePermissions(RoleDto role, ApplicationDto application, IEnumerable<RolePermissionDto> rolePermissions)
        {
            _commandProcessor.Process(new AddOrUpdateRolePermissionsCommand(role, application, rolePermissions));
        }

        public IEnumerable<PermissionDto> GetEffectiveUserPermissions(Guid userId)
        {
            // A user with no roles gets an empty set without running the permissions query;
            // otherwise the permissions query result is returned as is.
            return _queryProcessor.Process(new UserRolesByIdQuery(userId)).Any() ? _queryProcessor.Process(new UserPermissionsByIdQuery(userId)) : Enumerable.Empty<PermissionDto>();
        }

        public UserDto GetUser(Guid userId)
        {
            return _queryProcessor.Process(new UserByIdQuery(userId));
        }
   
        public void RemoveUser(Guid userId)
        {
            _commandProcessor.Process(new RemoveUserCommand(userId));
        }

        public void RemoveAllUsers()
        {
            _commandProcessor.Process(new RemoveAllUsersCommand());
        }

        public IEnumerable<UserDto> GetUsers()
        {
            return _queryProcessor.Process(new UsersQuery());
        }

        /// <summary>
        /// Always returns true. The status that is pushed out comes from calling the client back
        /// over a channel built from the caller's address, not from the status argument.
        /// </summary>
        public bool Connect(string machineName, ClientStatus status)
        {
            var channelFactory = GetClientChannelFactory(machineName);
            var clientStatus = UpdateClientChannelFactoryAndGetStatus(machineName, channelFactory);
            UpdateClientStatusAndNotifyWebsites(new ClientWithStatus { MachineName = machineName, ClientStatus = clientStatus });
            return true;
        }

        public void SendClient(ClientDto client)
        {
            _log.Trace(m => m("{0} - SendClient - UpdateClient wird gerufen", client.MachineName));
            _serverSvcSignalR.UpdateClient(client);

            // Item1 is the found flag. Only when no connection is registered for the machine name
            // is the client called back over WCF to refresh client.Status.
            var tuple = _connectionIdToClientStore.TryGetConnectionIdByName(client.MachineName);

            if (!tuple.Item1)
            {
                var channelFactory = GetClientChannelFactory(client.MachineName);
                client.Status = UpdateClientChannelFactoryAndGetStatus(client.MachineName, channelFactory);
            }

            // The cache key is the lower-cased machine name; TaskEventRecordWritten looks clients
            // up with the same lower-casing.
            _memoryCache.Add(client.MachineName.ToLower(), client, DateTimeOffset.MaxValue);

            // The name list is compared case-insensitively, so "PC1" and "pc1" count as one
            // client. After a change, the list is stored again under the same key.
            var clientswithdetails = _memoryCache.Get<List<string>>("clientNames");

            if (clientswithdetails.Any(x => x.Equals(client.MachineName, StringComparison.OrdinalIgnoreCase)) == false)
            {
                clientswithdetails.Add(client.MachineName);
                _memoryCache.Add("clientNames", clientswithdetails, DateTimeOffset.MaxValue);
            }
            _log.Trace(m => m("{0} - Informationen werden nach OLS gesendet.", client.MachineName));
            // Each client report is sent onward together with the ids from GetOsaSellezoIds.
            var osaSellezoDto = GetOsaSellezoIds();
            var clientWithOsa = new ClientWithOsa { Client = client, OsaSellezoDto = osaSellezoDto };
            _onlineLicenseServiceSellezo.TransmitClientWithOsa(clientWithOsa);
            _log.Trace(m => m("{0} - Informationen erfolgreich nach OLS gesendet.", client.MachineName));

            try
            {
                // A failure to notify the server app is only traced and clears
                // ServerAppChannelFactory; SendClient carries on to the update step.
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.ClientDataUpdated(client.MachineName));
            }
            catch (Exception ex)
            {
                ServerAppChannelFactory = null;
                _log.Trace(m => m("Fehler in {0}, die ClientData für {1} konnte nicht an die SellezoApp gesendet werden: {2}", nameof(SendClient), client.MachineName, ex.Message), ex);
            }

            // UpdateSellezoServer returns true only when the reporting client is this server
            // machine and an install was started. In every other case, the client itself is
            // checked for an update.
            if (!UpdateSellezoServer(client))
            {
                UpdateSellezoClient(client);
            }
        }

        public void Disconnect(string machineName)
        {
            // Dropping the factory under the lock stops later broadcasts such as
            // BroadcastServerShutdown from reaching this machine.
            lock (_clientChannelFactoriesLock)
            {
                if (_clientChannelFactories.ContainsKey(machineName))
                {
                    _clientChannelFactories.Remove(machineName);
                }
            }

            UpdateClientStatusAndNotifyWebsites(new ClientWithStatus { MachineName = machineName, ClientStatus = ClientStatus.Disconnected });

            // The disconnect is recorded twice: in the in-memory _protocol list under
            // _protocolLock and through AddProtocolEntryCommand.
            var protocolDto = new ProtocolDto { TimeStamp = DateTime.Now, Status = ClientStatus.Disconnected, MachineName = machineName };

            lock (_protocolLock)
            {
                _protocol.Add(protocolDto);
            }

            _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));
        }

        public void TaskEventRecordWritten(TaskEventRecordDto taskEventRecord)
        {
            // Records for machines that have not yet been cached by SendClient are neither
            // persisted nor appended; only a warning is logged.
            var clientDto = _memoryCache.Get<ClientDto>(taskEventRecord.MachineName.ToLower());
            if (clientDto != null)
            {
                _commandProcessor.Process(new AddOrUpdateTaskEventRecordCommand(taskEventRecord));

                // The record is appended to the cached ClientDto's log and the entry is stored
                // again with the same key and no expiry.
                clientDto.TaskEventLog.Add(taskEventRecord);

                _memoryCache.Add(clientDto.MachineName.ToLower(), clientDto, DateTimeOffset.MaxValue);
                try
                {
                    // A failure here is traced and clears ServerAppChannelFactory; the record has
                    // already been persisted by then.
                    ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.TaskEventRecordWritten(taskEventRecord.MachineName));
                }
                catch (Exception ex)
                {
                    ServerAppChannelFactory = null;
                    _log.Trace(m => m("Fehler in {0} : {1}", nameof(TaskEventRecordWritten), ex.Message), ex);
                }
            }
            else
            {
                _log.Warn(m => m("TaskEventRecord konnte dem ClientLog nicht hinzugefügt werden."));
            }
        }

        public void BroadcastMessageToServer(string user, string message)
        {
            try
            {
                // Errors are traced, not rethrown, so the caller never sees a failed broadcast.
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.BroadcastMessageToServer(user, message));
            }
            catch (Exception ex)
            {
                ServerAppChannelFactory = null;
                _log.Trace(m => m("Beim Broadcast der Nachricht {0} von {1} kam es zu einem Fehler: {2}", message, user, ex.Message), ex);
            }
        }

        public void SendClientStatus(ClientWithStatus clientWithStatus)
        {
            // An Unavailable report is re-checked by calling the client back and may become
            // Connected or another status; no protocol entry is written for it. Every other status
            // is recorded in memory and persisted before being forwarded.
            if (clientWithStatus.ClientStatus == ClientStatus.Unavailable)
            {
                var channelFactory = GetClientChannelFactory(clientWithStatus.MachineName);
                clientWithStatus.ClientStatus = UpdateClientChannelFactoryAndGetStatus(clientWithStatus.MachineName, channelFactory);
            }
            else
            {
                var protocolDto = new ProtocolDto
                {
                    TimeStamp = DateTime.Now,
                    ProcessName = clientWithStatus.Process,
                    Status = clientWithStatus.ClientStatus,
                    MachineName = clientWithStatus.MachineName
                };

                lock (_protocolLock)
                {
                    _protocol.Add(protocolDto);
                }

                _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));
            }

            UpdateClientStatusAndNotifyWebsites(clientWithStatus);
        }

        [Obsolete]
        public void SendInstalledSyratoSoftwares(IEnumerable<SoftwareDto> softwareDtos, string machineName)
        {
            // Every reported package is placed in InstalledUnknownToSellezo, and the other two
            // difference lists are sent empty.
            var clientSwDiffs = new ClientSoftwareDifferences { DifferentVersionOnClient = new List<SoftwareDto>(), InstalledUnknownToSellezo = softwareDtos.ToArray(), UninstalledOnClient = new List<SoftwareDto>() };
            var osaSellezoDto = GetOsaSellezoIds();
            var clientWithSyratoSoftwareDifferencesDto = new ClientWithSyratoSoftwareDifferencesDto { ClientSoftwareDifferences = clientSwDiffs, OsaSellezoDto = osaSellezoDto, MachineName = machineName };
            _onlineLicenseServiceSellezo.TransmitClientWithSyratoSoftwareDifferences(clientWithSyratoSoftwareDifferencesDto);
        }

        public void SendAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo)
        {
            _onlineLicenseServiceSellezo.TransmitAdminUserUsageInfo(adminUserUsageInfo);
        }

        private static ChannelFactory<IServerSvcToClientSvc> GetClientChannelFactory(string machineName)
        {
            // Reads OperationContext.Current, so this only works while an incoming WCF call is
            // being handled. The caller's remote address becomes the host of the client service
            // URI.
            var remoteEndpoint = (RemoteEndpointMessageProperty)OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name];
            var url = new UriBuilder(ServiceAddresses.ClientSvcTcpUri)
            {
                // Mono's net.tcp sets no RemoteEndpointMessageProperty: then the client's machine name.
                Host = remoteEndpoint?.Address ?? machineName
            }.Uri;
            return ChannelFactoryBuilder.GetTcpFactory<IServerSvcToClientSvc>(url);
        }

        private ClientStatus UpdateClientChannelFactoryAndGetStatus(string machineName, ChannelFactory<IServerSvcToClientSvc> channelFactory)
        {
            // The status call to the client runs while the lock is held, so the check and the
            // dictionary update happen as one step for all machine names.
            lock (_clientChannelFactoriesLock)
            {
                try
                {
                    var clientStatus = ChannelHelper.Execute(channelFactory.CreateChannel(), x => x.GetStatus());
                    if (_clientChannelFactories.ContainsKey(machineName))
                    {
                        _clientChannelFactories[machineName] = channelFactory;
                    }
                    else
                    {
                        _clientChannelFactories.Add(machineName, channelFactory);
                    }
                    // A client that answers is reachable, so an Unavailable answer is reported as
                    // Connected; any other answer, such as Disconnected, passes through unchanged.
                    return clientStatus == ClientStatus.Unavailable ? ClientStatus.Connected : clientStatus;
                }
                catch (Exception ex)
                {
                    // Any failure, including a timeout, removes the machine's factory and yields
                    // Unavailable; Remove does nothing if the key is absent.
                    _clientChannelFactories.Remove(machineName);
                    _log.Warn(m => m("Beim Abrufen des Status des Clients {0} kam es zu einem Fehler: {1}", machineName, ex.Message), ex);
                    return ClientStatus.Unavailable;
                }
            }
        }

        private void UpdateClientStatusAndNotifyWebsites(ClientWithStatus clientWithStatus)
        {
            // The heartbeat and status go to SignalR first; the server app call after them may
            // fail without affecting them.
            _serverSvcSignalR.SendClientHeartbeat(clientWithStatus.MachineName);
            _serverSvcSignalR.UpdateClientStatus(clientWithStatus);
            try
            {
                ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendClientStatus(clientWithStatus));
            }
            catch (Exception ex)
            {
                ServerAppChannelFactory = null;
                _log.Trace(m => m("NotifyWebsite: Fehler beim Aktualisieren des Clients {0} : {1}", clientWithStatus.MachineName, ex.Message), ex);
            }
        }

        public void BroadcastServerShutdown()
        {
            lock (_clientChannelFactoriesLock)
            {
                // Only EndpointNotFoundException is handled per client. Any other exception leaves
                // the loop, and the remaining clients are not notified.
                foreach (var channelFactory in _clientChannelFactories)
                {
                    try
                    {
                        ChannelHelper.Execute(channelFactory.Value.CreateChannel(), x => x.BroadcastServerShutdown());
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(channelFactory.Key);
                    }
                }
            }
        }

        private void AutoUpdate()
        {
            try
            {
                _log.Trace(m => m("AutoUpdate wird ausgeführt..."));

                // Handler for later online releases: it downloads both setups into the local file
                // store and then installs on this machine if the stored server setup is newer.
                _autoUpdateManager.NewVersionArrivedEvent += (sender, args) =>
                {

                    _log.Trace(m => m("Event received...Online wurde eine neue Version gefunden"));
                    _autoUpdateManager.DownloadNewSellezoServerSetupToThisInstanceFileStore();
                    _autoUpdateManager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                    InstallNewestVersionOnSelfIfNewerAsCurrent(_serverMachineName);
                };

                // Startup check: when the newest online server version is higher than the running
                // one, both setups are downloaded. Nothing is installed at this point.
                if (_autoUpdateManager.NewestVersions.Server.AsSystemDotVersion() > _autoUpdateManager.CurrentServerVersion)
                {
                    _autoUpdateManager.DownloadNewSellezoServerSetupToThisInstanceFileStore();
                    _autoUpdateManager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including from the handler registration or the version comparison,
                // is only logged.
                _log.Warn(m => m("Error in {0}", nameof(AutoUpdate)), ex);
            }
        }

        private bool UpdateSellezoServer(ClientDto client)
        {
            // Version is a class, so default(Version) is null; a client that sends no version is
            // not considered for a server self-update.
            var isUpdatePossible = client.ClientVersion != default(Version);

            // The machine name comparison is an ordinal, case-sensitive ==. Because of the
            // short-circuit, the file store is only queried for this server's own machine.
            return isUpdatePossible && client.MachineName == _serverMachineName && InstallNewestVersionOnSelfIfNewerAsCurrent(client.MachineName);
        }

        private bool InstallNewestVersionOnSelfIfNewerAsCurrent(string machineName)
        {
            var fileInformationDto = _fileStore.GetNewestSellezoServerInStore();
            // Installs only when the store holds a server setup strictly newer than the running
            // version; equal versions return false.
            if (fileInformationDto != null && fileInformationDto.FileVersionComputed > _autoUpdateManager.CurrentServerVersion)
            {
                _log.Debug(m => m("Call Install from {0}", nameof(InstallNewestVersionOnSelfIfNewerAsCurrent)));
                Install(machineName, fileInformationDto.Id);
                return true;
            }

            return false;
        }

        private void UpdateSellezoClient(ClientDto client)
        {
            // Clients that do not report a version go through TryUpdateOldClient, which builds the
            // setup details by hand instead of using the store.
            if (client.ClientVersion == default(Version))
            {
                TryUpdateOldClient(client);
                return;
            }

            var newestClient = _fileStore.GetNewestSellezoClientInStore();

            // When the store has no client setup, one download is attempted and the store is read
            // again; if it is still empty, nothing is installed.
            if (newestClient == null)
            {
                _autoUpdateManager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                newestClient = _fileStore.GetNewestSellezoClientInStore();
            }

            if (newestClient != null && client != null && newestClient.FileVersionComputed > client.ClientVersion)
            {
                _log.Debug(m => m("Call Install from {0}", nameof(UpdateSellezoClient)));
                Install(client.MachineName, newestClient.Id);
            }
        }

        private void TryUpdateOldClient(ClientDto client)
        {
            _log.Debug(m => m("{0} aufgerufen", nameof(TryUpdateOldClient)));

            var hostName = Dns.GetHostName();

            var currentServerVersion = _autoUpdateManager.CurrentServerVersion;
            var setupName = $"SYRATO.SELLEZO.Client_Setup_{currentServerVersion.Major}.{currentServerVersion.Minor}.{currentServerVersion.Build}.{currentServerVersion.Revision:D2}.exe";
            // The old client is pointed at a download under this host's "/sellezo/uploads/" path
            // over http, with "/s" as the installer parameters.
            var fileInformationDto = new FileInformationDto
            {
                Alias = setupName,
                FileName = setupName,
                Parameters = "/s",
                SyratoProducts = new[] { "SELLEZO Client" },
                DownloadLink = new Uri($"http://{hostName}/sellezo/uploads/{setupName}"),
                FileVersion = currentServerVersion.ToString()
            };

            Install(client.MachineName, fileInformationDto);
        }

        public bool IsVcsDatabase(string connectionString)
        {
            // The connection string is handed straight to the query, which returns the result
            // unchanged.
            return _queryProcessor.Process(new CheckIsVcsDatabaseQuery(connectionString));
        }

        public string CheckDatabase(string connectionString)
        {
            // Returns the query's string result for the given connection string without further
            // processing.
            return _queryProcessor.Process(new CheckDatabaseQuery(connectionString));
        }
    }
}
