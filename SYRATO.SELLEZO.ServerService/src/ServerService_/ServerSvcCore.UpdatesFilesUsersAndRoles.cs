/*
 * Decides which connected clients can be updated or installed by matching the product names of
 * stored setup files against the software each client reports over SignalR. It starts background
 * status refreshes for those clients over their stored channel factories, and manages file
 * records: product assignment by regex, alias edits, and lookups that drop records whose physical
 * file is gone. It also reads and clears the in-memory protocol, and forwards user and role
 * administration to the command and query processors. The channel factory dictionary and the
 * protocol list are shared state, each read or changed only under its own lock.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.Extensions;
using LazyCache;

namespace SYRATO.SELLEZO.ServerService_
{
    public partial class ServerSvcCore : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration, ISvcHostToSvc
    {
        public IEnumerable<UpdateableClientDto> GetUpdateableClients(IEnumerable<string> products)
        {
            // With products null every stored product is kept. A file tied to two products yields
            // two entries, and two files for one product give two entries with different versions.
            var availableFiles = _fileStore
                 .FileInformations
                 .SelectMany(file => file.SyratoProducts.Select(y => new {ProductName = y, Version = file.FileVersionComputed}))
                 .Where(x => products?.Contains(x.ProductName) ?? true);
            // Materialised as a list because the two following steps work on this list and its
            // client objects.
            var clients = _serverSvcSignalR.GetClients().ToList();

            clients = UpgradeToSetupCollection(clients);
            // Runs after the setup collection step, so its removals act on whatever that step
            // returned.
            clients = CleanupEurotaxRegistryRemaining(clients);

            // One entry per installed software item, each keeping a reference to its client so the
            // join can reach the machine data.
            var availableClients =clients
                .SelectMany(client => client.Software.Select(soft => new {ProductName = soft.Name, soft.Version, Client = client}));

            // Pairs every stored file with every installed copy of the same product name. A client
            // is listed once per matching newer file, so it can appear more than once. An
            // installed version string that cannot be parsed is skipped. Only clients with
            // RegAsmPossible are offered.
            var result = availableFiles
                .Join(availableClients, x => x.ProductName, c => c.ProductName, (x, y) => new {Files = x, Client = y})
                .Where(filesAndClients => Version.TryParse(filesAndClients.Client.Version, out var installed) && filesAndClients.Files.Version > installed.ToVersionWithoutUndefined() && filesAndClients.Client.Client.RegAsmPossible)
                 .Select(x =>
                      new UpdateableClientDto()
                      {
                          MachineName = x.Client.Client.MachineName,
                          IpAddress = x.Client.Client.Network?.IpAddress ?? " ",
                          Status = x.Client.Client.Status,
                          Version = x.Client.Version
                      }).ToArray();

            return result;
        }
        /// <summary>
        /// Changes each client's Software list in place and returns the same list instance.
        /// Example: a client reporting "Eurotax EWM + AW-Plus" and "Vehicle Trading System" loses
        /// the first entry, while a client reporting only the Eurotax entry keeps it. "VxS Austria,
        /// VxS Germany" is compared as one whole name, comma included.
        /// </summary>
        private List<ClientDto> CleanupEurotaxRegistryRemaining(List<ClientDto> clientDtos)
        {
            foreach (ClientDto client in clientDtos)
            {
                if (client.Software.Any(x => x.Name == "Eurotax EWM + AW-Plus"))
                {
                    if (client.Software.Any(x =>
                        x.Name == "Vehicle Calculation System" ||
                        x.Name == "Vehicle Trading System" ||
                        x.Name == "VxS Austria, VxS Germany" ||
                        x.Name == "Vehicle Easy System"))
                    {
                        client.Software.RemoveAll(x => x.Name == "Eurotax EWM + AW-Plus");
                    }
                }
            }

            return clientDtos;
        }

        /// <summary>
        /// Returns the same clients as GetUpdateableClients, but every Status is set to Detecting
        /// on the returned objects before they go to the caller.
        /// </summary>
        public IEnumerable<UpdateableClientDto> GetUpdateableClientsDetecting(IEnumerable<string> products)
        {
            var clients = GetUpdateableClients(products).ToArray();

            foreach (UpdateableClientDto client in clients)
            {
                client.Status = ClientStatus.Detecting;
            }
            return clients;
        }

        /// <summary>
        /// A client counts as installable only if none of its software names equals any stored
        /// product name. With an empty file store, or a products filter that matches nothing,
        /// productNames is empty and every connected client qualifies.
        /// </summary>
        public IEnumerable<InstallableClientDto> GetInstallableClients(IEnumerable<string> products)
        {
            var productNames = _fileStore
                .FileInformations
                .SelectMany(file => file.SyratoProducts)
                .Where(x => products?.Contains(x) ?? true);

            // The join is only used to test for any overlap; "Any() == false" keeps the clients
            // with no overlap at all.
            var availableClients = _serverSvcSignalR.GetClients()
                .Where(x => x.Software.Join(productNames, s => s.Name, p => p, (s, p) => s).Any() == false)
                .Select(x =>
                     new InstallableClientDto()
                     {
                         MachineName = x.MachineName,
                         IpAddress = x.Network?.IpAddress ?? " ",
                         Status = x.Status
                     }).ToArray();

           return availableClients;
        }



        /// <summary>
        /// Same set as GetInstallableClients, with each returned entry's Status set to Detecting.
        /// </summary>
        public IEnumerable<InstallableClientDto> GetInstallableClientsDetecting(IEnumerable<string> products)
        {
            var clients = GetInstallableClients(products).ToArray();

            foreach (InstallableClientDto client in clients)
            {
                client.Status = ClientStatus.Detecting;
            }

            return clients;
        }

        /// <summary>
        /// Forwards the refresh to the SignalR side first, then starts one background task per
        /// remaining machine name. The method returns without waiting for any task, so status
        /// updates arrive later through RefreshClientStatus.
        /// </summary>
        public void RefreshUpdateableClientsStatus(IEnumerable<string> products)
        {
            _serverSvcSignalR.RefreshUpdateableClientsStatus(products);

            var availableClients = GetUpdateableClients(products)
                .Select(x => x.MachineName)
                .ToArray();

            var clientsToUpdate = FilterSignalRClients(availableClients);

            foreach (string clientToUpdate in clientsToUpdate)
            {
                // The foreach variable is a fresh variable on each pass, so each task captures its
                // own machine name.
                Task.Run(() => { RefreshClientStatus(clientToUpdate); });
            }
        }

        /// <summary>
        /// Same flow as RefreshUpdateableClientsStatus, driven by the installable client list.
        /// </summary>
        public void RefreshInstallableClientsStatus(IEnumerable<string> products)
        {
            _serverSvcSignalR.RefreshInstallableClientsStatus(products);

            var availableClients = GetInstallableClients(products)
                .Select(x => x.MachineName)
                .ToArray();

            var clientsToUpdate = FilterSignalRClients(availableClients);

            foreach (string clientToUpdate in clientsToUpdate)
            {
                Task.Run(() => { RefreshClientStatus(clientToUpdate); });
            }
        }

        /// <summary>
        /// Status starts as Idle, and the finally block always reports it, even on the early return
        /// when no channel factory is stored. So an unknown machine, a missing endpoint or any
        /// other failure is all reported as Idle. A client answering Running is reported as Busy,
        /// and every other answer is passed through. The outer catch logs failures raised by the
        /// reporting call itself.
        /// </summary>
        private void RefreshClientStatus(string machineName)
        {
            try
            {
                _log.Trace(m => m("Status für Client {0} wird abgerufen.", machineName));
                var status = ClientStatus.Idle;

                try
                {
                    ChannelFactory<IServerSvcToClientSvc> channelFactory;
                    bool found;
                    // Only the dictionary lookup is done under the lock. Creating the channel and
                    // the remote call happen outside it, so a slow client does not block other
                    // lookups.
                    lock (_clientChannelFactoriesLock)
                    {
                        found = _clientChannelFactories.TryGetValue(machineName, out channelFactory);
                    }

                    if (found == false)
                    {
                        return;
                    }

                    var state = ChannelHelper.Execute(channelFactory.CreateChannel(), x => x.GetStatus());
                    status = state != ClientStatus.Running ? state : ClientStatus.Busy;
                }
                catch (EndpointNotFoundException)
                {
                    OnEndpointNotFoundException(machineName);
                }
                catch (Exception ex)
                {
                    _log.Error(m => m(ex.Message), ex);
                }
                finally
                {
                    UpdateClientStatusAndNotifyWebsites(new ClientWithStatus{ClientStatus = status, MachineName = machineName});
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }
        }

        public IEnumerable<FileInformationDto> GetFiles()
        {
            return _fileStore.FileInformations;
        }

        public Stream DownloadFile(Guid id)
        {
            return _fileStore.Download(id);
        }

        /// <summary>
        /// Each product whose ApplicationSetupRegex matches the file name is assigned, so one file
        /// can belong to several products. Example: a name matched by two product regexes stores
        /// both application names. With no match an empty sequence is stored, never null, and the
        /// command still runs.
        /// </summary>
        public void AddFile(FileInformationDto fileInformation)
        {
            var productRegexes = _productInfoManager.GetSyratoProducts();

            var productNames = productRegexes
                                .Where(x => new Regex(x.ApplicationSetupRegex).IsMatch(fileInformation.FileName))
                                .Select(x => x.ApplicationName)
                                .ToArray();

            if (productNames.Any())
            {
                _log.Trace(m => m("{0} wird folgenden SYRATO-Produkten zugeordnet: {1}", fileInformation.FileName,
                    string.Join(",", productNames)));
                fileInformation.SyratoProducts = productNames;
            }
            else
            {
                _log.Trace(m => m("{0} konnte keinem SYRATO-Produkt zugeordnet werden.", fileInformation.FileName));
                fileInformation.SyratoProducts = Enumerable.Empty<string>();
            }

            _commandProcessor
                .Process(new AddOrUpdateFileInformationCommand(fileInformation));
        }

        /// <summary>
        /// An unknown Id is ignored without error. Only Alias and Parameters are copied onto the
        /// stored record, and that record is what the command persists.
        /// </summary>
        public void UpdateFileInformation(FileInformationDto file)
        {
            var fileInformation = _fileStore.FileInformations.FirstOrDefault(x => x.Id == file.Id);
            if (fileInformation == null)
            {
                return;
            }

            fileInformation.Alias = file.Alias;
            fileInformation.Parameters = file.Parameters;

            _commandProcessor
                .Process(new AddOrUpdateFileInformationCommand(fileInformation));
        }

        /// <summary>
        /// Software from all clients is passed on with duplicates, one entry per client that
        /// reports it.
        /// </summary>
        public IEnumerable<FileInformationDto> GetAvailableUpdates()
        {
            var availableSoftware =
                _serverSvcSignalR
                    .GetClients()
                    .SelectMany(x => x.Software);

            return _serverSvcSignalR.GetAllAvailableUpdates(availableSoftware);
        }

        /// <summary>
        /// Throws ObjectNotFoundException for an unknown Id. If the record exists but its physical
        /// file does not, the record is removed first and FileNotFoundException is thrown, so a
        /// second call with the same Id raises ObjectNotFoundException.
        /// </summary>
        public FileInformationDto GetFileInformation(Guid id)
        {
            var fileInformation = _fileStore.FileInformations.FirstOrDefault(x => x.Id == id);
            if (fileInformation == null)
            {
                throw new ObjectNotFoundException(string.Format("FileInfo nicht gefunden. (ID = {0})", id));
            }

            if (_fileStore.ExistsPhysical(id) == false)
            {
                RemoveFileInformation(id);
                throw new FileNotFoundException(fileInformation.FileName
                                                + " konnte nicht gefunden werden und wurde vollständig entfernt.");
            }

            return fileInformation;
        }

        /// <summary>
        /// The in-memory list is cleared under the lock, and the persisted protocol is cleared
        /// afterwards, outside the lock.
        /// </summary>
        public void ClearProtocol()
        {
            lock (_protocolLock) { _protocol.Clear(); }
            _commandProcessor.Process(new ClearProtocolsCommand());
        }

        public IEnumerable<TaskEventRecordDto> GetLog(string machineName)
        {
            // The cache key is the lowercased machine name. A null machineName throws
            // NullReferenceException, and a name with no cached client returns null, not an empty
            // sequence.
            var client = _memoryCache.Get<ClientDto>(machineName.ToLower());
            return client?.TaskEventLog;
        }

        public void ClearLog(string machineName)
        {
            _log.Trace(m => m("Called ClearLog"));
        }

        /// <summary>
        /// Also called by GetFileInformation when a record's physical file is missing.
        /// </summary>
        public void RemoveFileInformation(Guid id)
        {
            _fileStore.Remove(id);
        }

        public IEnumerable<ProtocolDto> GetProtocolEntries()
        {
            lock (_protocolLock)
            {
                // A snapshot is taken under the lock, so the caller enumerates a copy.
                return _protocol.ToList();
            }
        }

        /// <summary>
        /// Returns the Guid produced by the command processor. The user and role methods below map
        /// one-to-one onto a command or query object and add no checks of their own.
        /// </summary>
        public Guid AddUser(UserDto user)
        {
            return _commandProcessor.Process(new AddUserCommand(user));
        }

        /// <summary>
        /// Same command as AddUser, with CustomHash set on it, and the resulting Guid is not
        /// returned.
        /// </summary>
        public void AddUserWithCustomHash(UserDto user, string customHash)
        {
            _commandProcessor
                .Process(new AddUserCommand(user) { CustomHash = customHash });
        }

        public void UpdateUser(UserDto user)
        {
            _commandProcessor
                .Process(new UpdateUserCommand(user));
        }

        public void UpdateUserPassword(Guid id, string password)
        {
            _commandProcessor
                .Process(new UpdateUserPasswordCommand(id, password));
        }

        public IEnumerable<RoleDto> GetRoles()
        {
            return _queryProcessor.Process(new RolesQuery());
        }

        public IEnumerable<RoleDto> GetUserRoles(Guid userId)
        {
            return _queryProcessor.Process(new UserRolesByIdQuery(userId));
        }

        public IEnumerable<UserDto> GetRoleUsers(Guid roleId)
        {
            return _queryProcessor.Process(new RoleUsersByIdQuery(roleId));
        }

        /// <summary>
        /// Returns the roles the query finds addable for this user; GetAddableUsers is the mirror
        /// query from the role side.
        /// </summary>
        public IEnumerable<RoleDto> GetAddableRoles(Guid userId)
        {
            return _queryProcessor.Process(new UserRolesToAddByIdQuery(userId));
        }

        public IEnumerable<UserDto> GetAddableUsers(Guid roleId)
        {
            return _queryProcessor.Process(new RoleUsersToAddByIdQuery(roleId));
        }

        public void AddRole(string name)
        {
            _commandProcessor
                 .Process(new AddRoleCommand(name));
        }

        public void DeleteRole(Guid roleId)
        {
            _commandProcessor
                .Process(new DeleteRoleCommand(roleId));
        }

        /// <summary>
        /// Assigns several roles to one user; AddRoleUsers below assigns one role to several users.
        /// </summary>
        public void AddUserRoles(Guid userId, IEnumerable<RoleDto> roles)
        {
            _commandProcessor
                .Process(new AddUserRolesCommand(userId, roles));
        }

        public void AddRoleUsers(RoleDto role, IEnumerable<Guid> userIds)
        {
            _commandProcessor
                .Process(new AddRoleUsersCommand(role, userIds));
        }

        public void RemoveUserRole(Guid userId, RoleDto role)
        {
            _commandProcessor
                .Process(new RemoveUserRoleCommand(userId, role));
        }
    }
}
