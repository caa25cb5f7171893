/*
 * Exposes the server service's backup, client installation, licence, update-readiness, setup and
 * housekeeping operations. Most of them wrap their arguments in commands or queries for
 * _commandProcessor and _queryProcessor and return the result. Client installs are split by
 * connection: clients listed in _connectionIdToClientStore are reached through _serverSvcSignalR,
 * and the rest through WCF channels from _clientChannelFactories. Each channel install is recorded
 * in the shared in-memory _protocol and also persisted. Update readiness turns per-database
 * maintenance dates into ready flags and German status texts, and licence product groups are read
 * as JSON from the _pcsV2 common configuration.
 */
using SYRATO.LicensingContracts_;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.DatabaseTools;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;

namespace SYRATO.SELLEZO.ServerService_
{
    public partial class ServerSvcCore : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration, ISvcHostToSvc
    {
        #region Backup

        /// <inheritdoc cref="IBackupRestore.BackupDatabase" />
        public string BackupDatabase(string connectionString)
        {
            // The backup methods add no error handling of their own, so any exception from the
            // processors surfaces to the caller.
            return _commandProcessor.Process(new BackupDatabaseCommand(connectionString));
        }

        /// <inheritdoc cref="IBackupRestore.GetLastBackupDate" />
        public DateTime? GetLastBackupDate(string connectionString)
        {
            return _queryProcessor.Process(new GetLastBackupDateQuery(connectionString));
        }

        /// <inheritdoc cref="IBackupRestore.GetDatabaseSize" />
        public string GetDatabaseSize(string connectionString)
        {
            return _queryProcessor.Process(new GetDatabaseSizeQuery(connectionString));
        }

        #endregion Backup

        #region Service/Server to Client

        /// <inheritdoc />
        public IEnumerable<UserAccountWithConnectionState> InstallClientsWithLogOff(IEnumerable<string> clients, Guid fileId)
        {
            var addIds = GetFileInformation(fileId);
            var connections = _connectionIdToClientStore.GetConnectedClients();
            // MoreLinq LeftJoin yields the client name when it has no match in connections and
            // null when it has one. After the nulls are dropped, this holds the requested clients
            // that are not connected; e.g. clients {A,B} with connections {B} gives {A}.
            var cleanUpClients = clients.LeftJoin(connections, x => x, y => y, x => x,
                    (x, y) => (string)null)
                .Where(x => x != null)
                .ToArray();

            // The inner join gives the complement, {B} in that example, which is handed to
            // SignalR. A name listed twice in either sequence appears more than once here.
            var otherConnectedClients =
                clients.Join(connections, x => x, y => y, (x, y) => x);

            _serverSvcSignalR.InstallClientsWithLogOff(otherConnectedClients, fileId);

            // Only the users logged off through the channel path are returned, because the SignalR
            // call returns nothing here.
            return InstallClientsWithLogOff(cleanUpClients, addIds);
        }

        /// <inheritdoc />
        public void SendClientDetails(string machineName)
        {
            var client = GetClientDetails(machineName);

            // A new channel to the server app is created for each call and passed to
            // ChannelHelper.Execute together with the send.
            ChannelHelper.Execute(ServerAppChannelFactory.CreateChannel(), x => x.SendClient(client));
        }

        private IReadOnlyList<UserAccountWithConnectionState> InstallClientsWithLogOff(IEnumerable<string> clients,
        FileInformationDto file)
        {
            var loggedOffUsers = new List<UserAccountWithConnectionState>();
            // The lock is held across every remote log-off and install call in the loop, so other
            // code taking _clientChannelFactoriesLock waits until all selected clients are done.
            lock (_clientChannelFactoriesLock)
            {
                foreach (var pair in _clientChannelFactories.Where(x => clients.Contains(x.Key)))
                {
                    try
                    {
                        _log.Trace(m => m("Abmeldung wird ausgeführt."));

                        // Users are logged off before the install, and their accounts are added to
                        // the result even if the later install step throws.
                        var loggedOff =
                            ChannelHelper.Execute(
                                pair.Value.CreateChannel(),
                                x => x.LogOffUsers());

                        loggedOffUsers.AddRange(loggedOff);

                        _log.Trace(m => m("Installation wird ausgeführt. Parameter: {0}, {1}, {2}", pair.Key, file.Id, file.Parameters));
                        // A second channel is created for the install rather than reusing the one
                        // from the log-off.
                        ChannelHelper.Execute(
                            pair.Value.CreateChannel(),
                            x => x.Install(file));

                        var protocolEntry = new ProtocolDto
                        {
                            TimeStamp = DateTime.Now,
                            Action = "InstallAll",
                            MachineName = pair.Key,
                            Arguments = file.Parameters,
                            ProcessName = file.Alias
                        };
                        // _protocol is shared state, so it is appended here under _protocolLock,
                        // and the entry is then also persisted through AddProtocolEntryCommand.
                        lock (_protocolLock)
                        {
                            _protocol.Add(protocolEntry);
                        }
                        _commandProcessor.Process(new AddProtocolEntryCommand(protocolEntry));
                    }
                    catch (EndpointNotFoundException)
                    {
                        // An unreachable endpoint is passed to OnEndpointNotFoundException for
                        // that machine, while other errors are only logged as warnings. In both
                        // cases the loop moves on to the next client.
                        OnEndpointNotFoundException(pair.Key);
                    }
                    catch (Exception exception)
                    {
                        _log.Warn(
                            m =>
                                m(
                                    "Beim Installieren mit Ausloggen des Setups {0} für den Client {1} " +
                                    "ist ein Fehler aufgetreten: {2}", file.FileName, pair.Key, exception.Message), exception);
                    }
                }
            }

            return loggedOffUsers;
        }

        #endregion Service/Server to Client

        /// <inheritdoc />
        public IEnumerable<VcsUserDto> GetVcsUsers()
        {
            return _queryProcessor.Process(new GetVcsUsersQuery());
        }

        /// <inheritdoc cref="IUserAdministration.GetJpsUsers" />
        public IEnumerable<JpsUserDto> GetJpsUsers()
        {
            return _queryProcessor.Process(new GetJpsUsersQuery());
        }

        /// <inheritdoc cref="IServerSvcToClientSvc.GetLicenseProductGroups" />
        public IEnumerable<LicenseProductGroup> GetLicenseProductGroups()
        {
            // The common configuration entry LicenseProductGroups holds the groups as JSON, and
            // ToArray materialises them into a fixed collection.
            return JsonConvert.DeserializeObject<IEnumerable<LicenseProductGroup>>(_pcsV2.GetCommonConfiguration("LicenseProductGroups").Config).ToArray();
        }

        /// <inheritdoc cref="IUserAdministration.ApplyLicenseRestrictionsForProductGroup" />
        public void ApplyLicenseRestrictionsForProductGroup(int productNumber)
        {
            // Collects the distinct licences of every group that contains productNumber. For
            // example, groups {1,2}, {2,3} and {4} with productNumber 2 give {1,2,3}, and no
            // matching group gives an empty array.
            var licencesToEstablish = GetLicenseProductGroups().Where(x => x.Licenses.Contains(productNumber)).ToArray().SelectMany(x => x.Licenses).Distinct().ToArray();

            _commandProcessor.Process(new ApplyLicenseRestrictionsForProductGroupCommand(productNumber, licencesToEstablish));

            // Clients are told to refresh their restrictions after the command has been processed.
            _licenseServiceSignalR.RefreshUsersRestrictions();
        }

        /// <inheritdoc />
        public void CheckClientUpdateReadyStatus(string machineName)
        {
            // The readiness check and the heartbeat below are both forwarded to clients over
            // SignalR, and nothing is returned to the caller.
            _serverSvcSignalR.GetClientRegAsmPossible(machineName);
        }

        /// <inheritdoc />
        public void SendClientHeartbeat(string machineName)
        {
            _serverSvcSignalR.SendClientHeartbeat(machineName);
        }

        /// <inheritdoc />
        public IEnumerable<DatabaseBackupCheckTextModel> CheckServerUpdateReadyStatus()
        {
            // The stopwatch times only the database check, and the duration goes to the trace log.
            var sw = Stopwatch.StartNew();
            var sqlUpdateReadyDto = _sqlMaintenanceFunctions.CheckDatabasesUpdateReady();
            sw.Stop();

            var elapsedMilliseconds = sw.ElapsedMilliseconds;
            _log.Trace(m => m("$" + nameof(CheckServerUpdateReadyStatus) + " hat '{0}' Millisekunden benötigt", elapsedMilliseconds));

            var ready = sqlUpdateReadyDto.DatabaseBackupUpdateReadyInformations.Select(databaseBackupUpdateReadyInformationDto =>
            {
                // DBCC must be newer than 7 days, while each backup kind and the VSS snapshot only
                // need to be newer than 24 hours.
                var dbcc = databaseBackupUpdateReadyInformationDto.LastDbcc > DateTime.Now.AddDays(-7);
                // For the diff, full and transaction backups, Date is the time of the last such
                // backup; without one (null) the check fails.
                var diffBackup = databaseBackupUpdateReadyInformationDto.LastDiffBackup.Date > DateTime.Now.AddHours(-24);
                var fullBackup = databaseBackupUpdateReadyInformationDto.LastFullBackup.Date > DateTime.Now.AddHours(-24);
                var vss = databaseBackupUpdateReadyInformationDto.LastVss > DateTime.Now.AddHours(-24);
                var tranBackup = databaseBackupUpdateReadyInformationDto.LastTransactionBackup.Date > DateTime.Now.AddHours(-24);

                // A database is ready only with a current DBCC plus at least one current backup of
                // any kind. For example, DBCC 3 days old, full backup 30 hours old and transaction
                // backup 2 hours old gives Ready true. When DBCC is stale, DbccNoPermission
                // selects the permission text over the not-found text.
                return new DatabaseBackupCheckTextModel
                {
                    DatabaseName = databaseBackupUpdateReadyInformationDto.DatabaseName,
                    Ready = dbcc && (diffBackup || fullBackup || vss || tranBackup),
                    DbccText = dbcc ? "Aktuelles Dbcc gefunden." : databaseBackupUpdateReadyInformationDto.DbccNoPermission
                        ? "Keine Berechtigung, Dbcc zu prüfen."
                        : "Kein Dbcc der letzten 7 Tage gefunden.",
                    BackupStatusText = diffBackup || tranBackup || fullBackup || vss
                        ? "Aktuelles Datenbankbackup vorhanden."
                        : "Kein Aktuelles Datenbankbackup der letzten 24 Stunden gefunden.",
                };
            }).ToList();

            // ToList evaluates every database immediately, so each one is compared against the
            // clock at the time of this call.
            return ready;
        }

        /// <inheritdoc />
        public IEnumerable<ProductSetupInformation> GetSetupOffers(bool allSetups)
        {
            return _setupProvider.GetOffers(allSetups);
        }

        /// <inheritdoc />
        public void DownloadSetup(Guid setupId)
        {
            _setupProvider.Download(setupId);
        }

        /// <summary>
        /// Errors anywhere in the clean-up are logged and swallowed, so a failure never reaches the
        /// caller.
        /// </summary>
        private void DeleteAndCleanUpFileStore()
        {
            try
            {
                var syratoProducts = _productInfoManager.GetSyratoProducts();
                var sqlFileInformation = _queryProcessor.Process(new FileInformationsQuery());
                // Product names are written into each file DTO before the delete step, which
                // receives these same modified objects.
                foreach (var sqlFileInformationDto in sqlFileInformation)
                {
                    var productNames = _fileStore.GetProductNames(sqlFileInformationDto);
                    sqlFileInformationDto.SyratoProducts = productNames;
                }

                _fileStore.DeleteOldSetupsFromDbFileStore(syratoProducts, sqlFileInformation);
                // The server file store clean-up runs only if deleting the old setups did not
                // throw.
                _fileStore.CleanUpSyratoSellezoServerFileStore();
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim der Filestore Bereinigung '{0}'", e.Message), e);
            }
        }

        public void ChangeRoleName(string newName, Guid roleId)
        {
            _commandProcessor.Process(new ChangeRoleNameCommand(newName, roleId));
        }

        public bool IsCashTerminalResetNeeded(string connectionString)
        {
            bool result;
            try
            {
                // Only SqlException is caught and reported as false, meaning no reset is needed;
                // any other exception reaches the caller.
                result = _queryProcessor.Process(new IsCashTerminalResetNeededQuery(connectionString));
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                _log.Warn(m => m($"SQL-Kassenabschlussüberprüfung schlug fehl."), e);
                return false;
            }

            return result;
        }

        /// <inheritdoc />
        public PingResponse Ping()
        {
            // GetEntryAssembly can return null, in which case the null-conditional chain leaves
            // both the name and the version null while the timestamp is still set.
            var entryAssembly = Assembly.GetEntryAssembly();
            var assemblyName = entryAssembly?.GetName();
            var entryAssemblyName = assemblyName?.Name;
            var version = assemblyName?.Version.ToString();

            return new PingResponse
            {
                ServiceMainAssembly = entryAssemblyName,
                Timestamp = DateTime.Now,
                Version = version
            };
        }
    }
}
