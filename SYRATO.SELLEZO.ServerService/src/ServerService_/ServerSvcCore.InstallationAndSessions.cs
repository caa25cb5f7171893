/*
 * Runs installations and user-session queries on client machines over two transports: SignalR for
 * machines with a live connection and per-machine WCF channel factories for the rest. Batch
 * installs are kept in the memory cache under keys built from the lowercased machine name, and
 * each InstallMultiple call takes one setup off that queue. Each install this code dispatches is
 * added to the in-memory _protocol list under _protocolLock and also persisted through the command
 * processor. Multi-client methods first work out which target machines have no SignalR connection,
 * broadcast over SignalR, then loop the WCF factories under _clientChannelFactoriesLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.ServiceModel;
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using LazyCache;
using MoreLinq;

namespace SYRATO.SELLEZO.ServerService_
{
    public partial class ServerSvcCore : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration,
        ISvcHostToSvc
    {
        #region IClientSvc2ServerSvc Members

        /// <summary>
        /// Dequeues and starts one setup from the machine's cached batch per call. Example: cached
        /// list [A, B, C] with remainingCount 3 starts A and stores [B, C] with remainingCount 2. A
        /// list that is missing or already empty makes the call do nothing, so a drained batch
        /// stops here.
        /// </summary>
        public void InstallMultiple(String machineName, Boolean withLogOff)
        {
            var dataSet = _memoryCache.Get<List<Guid>>("BatchUpdates" + machineName.ToLower());
            if (dataSet == null || dataSet.Count == 0)
            {
                return;
            }
            // The list and its counter are taken out here and written back below with new
            // expirations: 7 days for the counter, which GetClientUpdatesInProgress reports, and
            // 40 minutes for the remaining list.
            _memoryCache.Remove("BatchUpdates" + machineName.ToLower());

            var remainingCount = _memoryCache.Get<int>("BatchUpdates" + machineName.ToLower() + "remainingCount");
            _memoryCache.Remove("BatchUpdates" + machineName.ToLower() + "remainingCount");

            var firstSetupId = dataSet.FirstOrDefault();

            // FirstOrDefault above and RemoveAt(0) both act on the head, so the list stored back
            // no longer holds the setup being started.
            dataSet.RemoveAt(0);
            _commandProcessor.Process(new RemoveClientScheduledUpdateCommand(machineName, firstSetupId));

            _memoryCache.Add("BatchUpdates" + machineName.ToLower() + "remainingCount", --remainingCount,
                TimeSpan.FromDays(7));
            _memoryCache.Add("BatchUpdates" + machineName.ToLower(), dataSet, TimeSpan.FromMinutes(40));

            var isTerminalServer = CheckTerminalServer();

            // An explicit log-off request is kept, while a false request is raised to true on a
            // terminal server. On a multi-user host the install then always goes through the
            // warning and log-off path.
            if (!withLogOff)
            {
                withLogOff = isTerminalServer;
            }

            if (withLogOff)
            {
                // Users get the warning first, and the install with log-off follows once the
                // two-minute one-shot timer (AutoReset false) fires. Meanwhile InstallMultiple
                // returns at once.
                ShowLogOffWarningToClient(machineName);

                var timer = new System.Timers.Timer(TimeSpan.FromMinutes(2).TotalMilliseconds)
                            { Enabled = true, AutoReset = false };
                timer.Elapsed += (o, args) =>
                {
                    LaunchInstallAfterTimerElapsed(firstSetupId, machineName, true);
                };
            }
            else
            {
                LaunchInstallAfterTimerElapsed(firstSetupId, machineName, false);
            }
        }

        /// <summary>
        /// Reads the first Win32_TerminalServiceSetting object from WMI and reports true only when
        /// its AllowTSConnections value prints as "1". No result, a different value or any WMI
        /// exception, which is logged as a warning, yields false.
        /// </summary>
        private bool CheckTerminalServer()
        {
            try
            {
                ManagementScope scope = new ManagementScope("\\\\.\\ROOT\\CIMV2\\TerminalServices");
                scope.Connect();
                ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_TerminalServiceSetting");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
                foreach (ManagementBaseObject mo in searcher.Get())
                {
                    var isTerminalServer = mo["AllowTSConnections"];
                    _log.Trace(m => m("WMI Setting isTerminalServer: {0}", isTerminalServer));
                    return isTerminalServer?.ToString() == "1";
                }
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Fehler beim Zugriff auf die WMI."), e);
            }

            return false;
        }

        /// <summary>
        /// Takes only the SignalR route: when the machine has no SignalR connection nothing is sent
        /// and no protocol entry is written. The file information is looked up before the
        /// connection check, so the lookup runs in both cases.
        /// </summary>
        private void LaunchInstallAfterTimerElapsed(Guid fileId, String machineName, Boolean withLogOff)
        {
            var (exists, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName(machineName);
            var fileInfo = this.GetFileInformation(fileId);

            if (exists)
            {
                if (withLogOff)
                {
                    _serverSvcSignalR.InstallWithLogOff(machineName, fileId);
                }
                else
                {
                    _serverSvcSignalR.Install(machineName, fileId);
                }

                // The entry is recorded after the SignalR call returns, so it shows that the
                // install was sent, not that it finished on the client.
                var protocolEntry = new ProtocolDto
                {
                    TimeStamp = DateTime.Now,
                    Action = "Install",
                    MachineName = machineName,
                    Arguments = fileInfo.Parameters,
                    ProcessName = fileInfo.Alias
                };
                lock (_protocolLock)
                {
                    _protocol.Add(protocolEntry);
                }
                _commandProcessor.Process(new AddProtocolEntryCommand(protocolEntry));
            }
        }

        /// <summary>
        /// Builds a JSON array of batch progress for the given machines. It reads the "count" and
        /// "remainingCount" cache keys and keeps only machines whose total count is above zero.
        /// Example: a machine with count 5 and remainingCount 2 comes out as
        /// {"MachineName":"PC1","UpdateCount":5,"RemainingCount":2}. Names are lowercased only for
        /// the cache keys, so each name is output with the casing passed in.
        /// </summary>
        public String GetClientUpdatesInProgress(String[] machineNames)
        {
            var result = machineNames.Select(machineName =>
            {
                var remainingCount = _memoryCache.Get<int>("BatchUpdates" + machineName.ToLower() + "remainingCount");
                var totalCount = _memoryCache.Get<int>("BatchUpdates" + machineName.ToLower() + "count");

                return new
                {
                    MachineName = machineName,
                    UpdateCount = totalCount,
                    RemainingCount = remainingCount
                };
            }).ToArray().Where(x =>
            {
                try
                {
                    return x.UpdateCount > 0;
                }
                catch
                {
                    return false;
                }
            });
            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }

        public void TransmitEmailAddresses(String email, String techEmail, String updatesEmail)
        {
            // Pairs each of the three addresses with its EmailType and sends them in one call
            // together with the SellezoId and OsaId of _evsaNex.
            var dto = new CustomerEmails { SellezoId = _evsaNex.SellezoId, OsaId = _evsaNex.OsaId };
            dto.Emails = new List<Tuple<String, EmailType>>
                         {
                             new Tuple<String, EmailType>(email, EmailType.Invoice),
                             new Tuple<String, EmailType>(techEmail, EmailType.SupportInformation),
                             new Tuple<String, EmailType>(updatesEmail, EmailType.Updates)
                         };
            _onlineLicenseServiceSellezo.TransmitCustomerEmailAddresses(dto);
        }

        /// <summary>
        /// Removes only the queued setup list. The next InstallMultiple for this machine then finds
        /// no list and returns, while the count keys stay until they expire.
        /// </summary>
        public void CancelInstallMultiple(String machineName)
        {
            _memoryCache.Remove("BatchUpdates" + machineName.ToLower());
        }

        #endregion

        #region IClientSvcManagement2ServerSvc Members

        /// <summary>
        /// The WCF counterpart for one machine. The whole call, including the remote Install, runs
        /// while holding _clientChannelFactoriesLock. _protocolLock is taken inside it, the same
        /// order used in InstallAll.
        /// </summary>
        private void Install(String machineName, FileInformationDto fileInfo)
        {
            lock (_clientChannelFactoriesLock)
            {
                ChannelFactory<IServerSvcToClientSvc> factory;
                if (!_clientChannelFactories.TryGetValue(machineName, out factory))
                {
                    // A machine without a registered factory is skipped without logging or a
                    // protocol entry.
                    return;
                }

                try
                {
                    _log.Trace(m => m("Installation wird ausgeführt. Parameter: {0}, {1}, {2}", machineName,
                        fileInfo.Id, fileInfo.Parameters));
                    ChannelHelper.Execute(factory.CreateChannel(), x =>
                    {
                        x.Install(fileInfo);
                    });
                    var protocolEntry = new ProtocolDto
                    {
                        TimeStamp = DateTime.Now,
                        Action = "Install",
                        MachineName = machineName,
                        Arguments = fileInfo.Parameters,
                        ProcessName = fileInfo.Alias
                    };
                    lock (_protocolLock)
                    {
                        _protocol.Add(protocolEntry);
                    }
                    _commandProcessor.Process(new AddProtocolEntryCommand(protocolEntry));
                }
                catch (EndpointNotFoundException)
                {
                    // An unreachable endpoint goes to OnEndpointNotFoundException and no protocol
                    // entry is written. Any other exception is not caught here and reaches the
                    // caller.
                    OnEndpointNotFoundException(machineName);
                    return;
                }
            }
        }

        /// <summary>
        /// Starts the setup on all reachable clients. One SignalR broadcast covers connected
        /// clients, then each online, product-eligible WCF-only client with a factory is called one
        /// by one. A failure on one WCF client is logged or handled and the loop moves on to the
        /// next.
        /// </summary>
        public void InstallAll(Guid fileId)
        {
            var fileInfo = this.GetFileInformation(fileId);
            var allClientsStatusReceived = this.GetUpdateableClients(fileInfo.SyratoProducts)
                .Where(x => x.Status == ClientStatus.Online).Select(x => x.MachineName).ToArray();

            var wcfClients = FilterSignalRClients(allClientsStatusReceived);

            _serverSvcSignalR.InstallAll(fileId);

            // These entries are made for every client in the SignalR connection store, not only
            // those in the product- and online-filtered list. They are written right after the
            // broadcast, before any client reports back.
            var protocolEntries = _connectionIdToClientStore.GetConnectedClients().Select(x => new ProtocolDto
            {
                TimeStamp = DateTime.Now,
                Action = "InstallAll",
                MachineName = x,
                Arguments = fileInfo.Parameters,
                ProcessName = fileInfo.Alias
            }).ToArray();
            lock (_protocolLock)
            {
                _protocol.AddRange(protocolEntries);
            }

            foreach (var protocol in protocolEntries)
            {
                _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
            }

            lock (_clientChannelFactoriesLock)
            {
                // Only machines that have a registered factory and also appear in wcfClients are
                // called, so online clients without a factory are skipped.
                foreach (var pair in _clientChannelFactories.Where(x => wcfClients.Contains(x.Key)))
                {
                    try
                    {
                        _log.Trace(m => m("Installation wird ausgeführt. Parameter: {0}, {1}, {2}", pair.Key,
                            fileInfo.Id, fileInfo.Parameters));
                        ChannelHelper.Execute(pair.Value.CreateChannel(), x =>
                                                                          {
                                                                              x.Install(fileInfo);
                                                                          });

                        var protocolEntry = new ProtocolDto
                        {
                            TimeStamp = DateTime.Now,
                            Action = "InstallAll",
                            MachineName = pair.Key,
                            Arguments = fileInfo.Parameters,
                            ProcessName = fileInfo.Alias
                        };
                        lock (_protocolLock)
                        {
                            _protocol.Add(protocolEntry);
                        }
                        _commandProcessor.Process(new AddProtocolEntryCommand(protocolEntry));
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(pair.Key);
                        continue;
                    }
                    catch (Exception e)
                    {
                        _log.Warn(
                            m => m("Beim Installieren des Setups {0} für den Client {1} ist ein Fehler aufgetreten: {2}",
                                fileInfo.FileName, pair.Key, e.Message), e);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the names that have no SignalR connection. MoreLinq's LeftJoin gives unmatched
        /// left names through the first selector and null for matched pairs, and the nulls are then
        /// filtered out. Example: clients [A, B, C] with connected [B] gives [A, C]. Matching uses
        /// default case-sensitive string equality. Duplicate names on the left are all kept.
        /// </summary>
        private IEnumerable<String> FilterSignalRClients(IReadOnlyList<String> clientsToUpdate)
        {
            var connectedClients =
                _connectionIdToClientStore.GetConnectedClients();

            return clientsToUpdate.LeftJoin(connectedClients, x => x, y => y
                , x => x, (x, y) => (String)null).Where(x => x != null);
        }

        /// <summary>
        /// Only the sessions returned by the WCF clients come back to the caller; the SignalR
        /// broadcast returns nothing here.
        /// </summary>
        public IEnumerable<UserAccountWithConnectionState> InstallAllWithLogOff(Guid fileId)
        {
            var fileInfo = this.GetFileInformation(fileId);
            var allClientsStatusReceived = this.GetUpdateableClients(fileInfo.SyratoProducts)
                .Where(x => x.Status == ClientStatus.Online).Select(x => x.MachineName).ToArray();

            var wcfClients = FilterSignalRClients(allClientsStatusReceived);

            //call clients av signalr
            _serverSvcSignalR.InstallAllWithLogOff(fileId);

            //call wcf clients
            return InstallClientsWithLogOff(wcfClients, fileInfo);
        }

        /// <summary>
        /// A machine with a SignalR connection gets the request over SignalR and the call returns
        /// an empty sequence. User data only comes back synchronously on the WCF path.
        /// </summary>
        public IEnumerable<UserAccountWithConnectionState> LogOffUsers(String machineName)
        {
            //if machine exists
            if (_connectionIdToClientStore.TryGetConnectionIdByName(machineName).found)
            {
                //Call Signalr Program
                _serverSvcSignalR.LogOffUsers(machineName);
                return Enumerable.Empty<UserAccountWithConnectionState>();
            }

            lock (_clientChannelFactoriesLock)
            {
                ChannelFactory<IServerSvcToClientSvc> factory;
                if (!_clientChannelFactories.TryGetValue(machineName, out factory))
                {
                    // Without a SignalR connection or a factory the machine cannot be reached, and
                    // the result is an empty sequence rather than an error.
                    return Enumerable.Empty<UserAccountWithConnectionState>();
                }

                try
                {
                    return ChannelHelper.Execute(factory.CreateChannel(), x => x.LogOffUsers());
                }
                catch (EndpointNotFoundException)
                {
                    OnEndpointNotFoundException(machineName);
                    return Enumerable.Empty<UserAccountWithConnectionState>();
                }
            }
        }

        #endregion

        #region ISyratoWebSvc2ServerSvc Members

        /// <summary>
        /// Follows the same routing as LogOffUsers. A SignalR-connected machine is only asked and
        /// returns empty here, while a WCF machine answers directly. A missing factory or
        /// unreachable endpoint also gives empty.
        /// </summary>
        public IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfMachine(String machineName)
        {
            if (_connectionIdToClientStore.TryGetConnectionIdByName(machineName).found)
            {
                _serverSvcSignalR.GetUserSessionsOfMachine(machineName);
                return Enumerable.Empty<UserAccountWithConnectionState>();
            }

            lock (_clientChannelFactoriesLock)
            {
                ChannelFactory<IServerSvcToClientSvc> factory;
                if (!_clientChannelFactories.TryGetValue(machineName, out factory))
                {
                    return Enumerable.Empty<UserAccountWithConnectionState>();
                }

                try
                {
                    return ChannelHelper.Execute(factory.CreateChannel(), x => x.GetUserSessions());
                }
                catch (EndpointNotFoundException)
                {
                    OnEndpointNotFoundException(machineName);
                    return Enumerable.Empty<UserAccountWithConnectionState>();
                }
            }
        }

        /// <param name="fileId">Datei Id</param>
        public IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfFile(Guid fileId)
        {
            // Gathers sessions from the online, product-eligible WCF clients one after another.
            // Errors on one client skip only that client.
            var sessions = new List<UserAccountWithConnectionState>();

            var fileInfo = this.GetFileInformation(fileId);
            var allClientsStatusReceived = this.GetUpdateableClients(fileInfo.SyratoProducts)
                .Where(x => x.Status == ClientStatus.Online).Select(x => x.MachineName).ToArray();

            var wcfClients = FilterSignalRClients(allClientsStatusReceived);

            // Sessions from SignalR clients are requested here but are not added to the returned
            // list.
            _serverSvcSignalR.GetUserSessionsOfFile(fileId);

            lock (_clientChannelFactoriesLock)
            {
                foreach (var pair in _clientChannelFactories.Where(x => wcfClients.Contains(x.Key)))
                {
                    try
                    {
                        var result = ChannelHelper.Execute(pair.Value.CreateChannel(), x => x.GetUserSessions());
                        sessions.AddRange(result);
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(pair.Key);
                        continue;
                    }
                    catch (Exception e)
                    {
                        _log.Warn(
                            m => m("Beim auslesen der Sessrion aus dem File mit der Id {0} für {1} ist ein Fehler aufgetreten: {2}",
                                fileId, pair.Key, e.Message), e);
                        continue;
                    }
                }
            }

            return sessions;
        }

        /// <summary>
        /// Covers every cached client rather than one file's products. It selects any status other
        /// than Unknown, where the file-based methods take only Online clients. Each ClientDto is
        /// looked up under the lowercased form of its name from the "clientNames" list.
        /// </summary>
        public IEnumerable<UserAccountWithConnectionState> GetAllUserSessions()
        {
            var sessions = new List<UserAccountWithConnectionState>();

            var clientNames = _memoryCache.Get<List<String>>("clientNames");
            var allClients = new List<ClientDto>();
            foreach (var clientName in clientNames)
            {
                var client = _memoryCache.Get<ClientDto>(clientName.ToLower());
                    allClients.Add(client);
            }

            var allClientsStatusReceived = allClients.Where(x => x.Status != ClientStatus.Unknown).Select(x => x.MachineName).ToArray();

            var wcfClients = FilterSignalRClients(allClientsStatusReceived);

            // As in the other methods, the SignalR request is only triggered here, and the
            // returned list holds only WCF results.
            _serverSvcSignalR.GetAllUserSessions();

            lock (_clientChannelFactoriesLock)
            {
                foreach (var pair in _clientChannelFactories.Where(x => wcfClients.Contains(x.Key)))
                {
                    try
                    {
                        var result = ChannelHelper.Execute(pair.Value.CreateChannel(), x => x.GetUserSessions());
                        sessions.AddRange(result);
                    }
                    catch (EndpointNotFoundException)
                    {
                        // An unreachable endpoint is passed to OnEndpointNotFoundException. Other
                        // failures are logged with the machine name, and the loop goes on to the
                        // next client in both cases.
                        OnEndpointNotFoundException(pair.Key);
                        continue;
                    }
                    catch (Exception e)
                    {
                        _log.Warn(
                            m => m("Beim auslesen der Session für {0} ist ein Fehler aufgetreten: {1}",
                                pair.Key, e.Message), e);
                        continue;
                    }
                }
            }

            return sessions;
        }

        #endregion
    }
}
