/*
 * Client remote control and server-wide reporting for the server service. Restart and shutdown go
 * to a client over its SignalR connection when the connection store knows the machine, and
 * otherwise over a WCF channel built from the stored channel factory. Each command that is sent is
 * appended to the in-memory `_protocol` list under `_protocolLock` and persisted with
 * `AddProtocolEntryCommand`. The reporting methods read client data from the SignalR side,
 * `_memoryCache` and `_fileStore`, and build a text inventory, a list of setup files and overview
 * counts. `DeleteClient` removes one machine from the store, the cached name list, the channel
 * factories and the SignalR side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using LazyCache;
using MoreLinq;

namespace SYRATO.SELLEZO.ServerService_
{
    public partial class ServerSvcCore : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration, ISvcHostToSvc
    {

        /// <summary>
        /// Sends a restart over two paths: SignalR for connected clients, and WCF for every
        /// registered factory whose machine is not in the connected set.
        /// </summary>
        public void RestartAll()
        {
            // Taken before the SignalR restart so the protocol entries and the WCF exclusion below
            // use the same snapshot.
            var connectedClients = _connectionIdToClientStore.GetConnectedClients();

            _serverSvcSignalR.RestartAll();

            // Written for every connected name without waiting for any confirmation. It is
            // materialised with `ToArray` so the same DTOs are both cached and persisted.
            var protocolEntry = connectedClients
                .Select(x => new ProtocolDto
                {
                    TimeStamp = DateTime.Now, Action = "RestartAll", MachineName = x
                })
                .ToArray();

            lock (_protocolLock)
                _protocol.AddRange(protocolEntry);

            foreach (var protocolDto in protocolEntry)
                _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));

            lock (_clientChannelFactoriesLock)
            {
                // In MoreLinq `LeftJoin`, a factory with no matching connected name becomes `{Key,
                // Value}`, and a match becomes null and is filtered out. So only machines without
                // a SignalR connection get a WCF restart. The key comparison is default string
                // equality.
                var clients = _clientChannelFactories
                    .LeftJoin(connectedClients, x => x.Key, y => y, x => new { x.Key, x.Value }, (x, y) => null)
                    .Where(x => x != null);
                // The factories lock is held for the whole loop, including each remote call.
                foreach (var x in clients)
                {
                    try
                    {
                        _log.Trace(m => m("RestartAll: {0}", x.Key));
                        ChannelHelper.Execute(x.Value.CreateChannel(), c => c.Restart());

                        // Recorded only after `Execute` returns. An unreachable endpoint goes to
                        // the catch and gets no protocol entry, and any other exception leaves the
                        // loop.
                        var protocolDto = new ProtocolDto { TimeStamp = DateTime.Now, Action = "RestartAll", MachineName = x.Key };
                        lock (_protocolLock)
                            _protocol.Add(protocolDto);

                        _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(x.Key);
                    }
                }
            }
        }

        public void Restart(string machineName)
        {
            // `Item1` is the found flag of the returned tuple. A live SignalR connection takes
            // priority over a WCF factory.
            var cl = _connectionIdToClientStore.TryGetConnectionIdByName(machineName);
            if (cl.Item1)
            {
                _serverSvcSignalR.Restart(machineName);

                var protocolDto = new ProtocolDto { TimeStamp = DateTime.Now, Action = "Restart", MachineName = machineName };
                lock (_protocolLock)
                    _protocol.Add(protocolDto);

                _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));
            }
            else
            {
                lock (_clientChannelFactoriesLock)
                {
                    // A machine that is neither connected nor registered returns silently, with no
                    // log and no protocol entry.
                    if (!_clientChannelFactories.TryGetValue(machineName, out var channelFactory))
                        return;

                    try
                    {
                        _log.Trace(m => m("Neustart wird ausgeführt. Parameter: {0}", machineName));
                        ChannelHelper.Execute(channelFactory.CreateChannel(), c => c.Restart());

                        // The entry follows the successful WCF call, so a failed restart leaves no
                        // "Restart" record.
                        var protocolDto = new ProtocolDto { TimeStamp = DateTime.Now, Action = "Restart", MachineName = machineName };
                        lock (_protocolLock)
                            _protocol.Add(protocolDto);

                        _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(machineName);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors `Restart`: SignalR if connected, otherwise the WCF factory. The protocol entry
        /// is written only on success.
        /// </summary>
        public void Shutdown(string machineName)
        {
            var cl = _connectionIdToClientStore.TryGetConnectionIdByName(machineName);
            if (cl.Item1)
            {
                _serverSvcSignalR.Shutdown(machineName);

                var protocolDto = new ProtocolDto { TimeStamp = DateTime.Now, Action = "Shutdown", MachineName = machineName };
                lock (_protocolLock)
                    _protocol.Add(protocolDto);

                _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));
            }
            else
            {
                lock (_clientChannelFactoriesLock)
                {
                    // An unknown machine is ignored without a trace.
                    if (!_clientChannelFactories.TryGetValue(machineName, out var channelFactory))
                        return;

                    try
                    {
                        _log.Trace(m => m("Herunterfahren wird ausgeführt. Parameter: {0}", machineName));
                        ChannelHelper.Execute(channelFactory.CreateChannel(), c => c.Shutdown());

                        var protocolDto = new ProtocolDto { TimeStamp = DateTime.Now, Action = "Shutdown", MachineName = machineName };
                        lock (_protocolLock)
                            _protocol.Add(protocolDto);

                        _commandProcessor.Process(new AddProtocolEntryCommand(protocolDto));
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(machineName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the setup files that install none of the products already present on the
        /// machine.
        /// </summary>
        public IEnumerable<FileInformationDto> GetAvailableSetups(string machineName)
        {
            // The cache key is the lower-cased machine name. The client must already be cached,
            // because `Software` is read without a null check.
            var clientDto = _memoryCache.Get<ClientDto>(machineName.ToLower());
            // Lazy sequence, enumerated again for each file in the filter below.
            var installedSoftware = clientDto.Software.Select(x => x.Name);

            // A file is dropped if any of its `SyratoProducts` exactly equals an installed
            // software name. For example, a file listing {"A","B"} is dropped for a machine with
            // "B" installed and kept for one with only "C".
            var files = _fileStore.FileInformations
                .Where(x => !x.SyratoProducts.Join(installedSoftware, p => p, i => i, (p, i) => p).Any())
                .ToArray();

            return files;
        }

        public OsaSellezoDto GetOsaSellezoIds()
        {
            var osaId = _evsaNex.OsaId;
            var sellezoId = _evsaNex.SellezoId;

            return new OsaSellezoDto(osaId, sellezoId);
        }

        /// <summary>
        /// Builds a plain-text report in up to four sections while holding `_clientsLock`.
        /// </summary>
        public string GetSystemInfo()
        {
            _log.Trace(m => m("Called {0}", nameof(GetSystemInfo)));

            lock (_clientsLock)
            {
                // Keeps only clients with at least one software entry from the three listed
                // publishers. The same publisher test is repeated below for the per-product and
                // per-client lists.
                var clients = _serverSvcSignalR.GetClients()
                    .Where(v => v.Software.Any(s => s.Publisher == "SYRATO EDV Ing. Büro GmbH" ||
                                                    s.Publisher == "EurotaxGlass's Österreich GmbH" ||
                                                    s.Publisher == "GCS Garage + Carrosserie System GmbH")).ToArray();
                // Flattens to one row per (client, matching software) and groups by name plus
                // version. The group count is therefore the number of matching entries, e.g. three
                // machines with "X 1.0" give a count of 3. Missing network data becomes empty
                // strings.
                var syratoProducts = clients
                    .SelectMany(
                        c => c.Software,
                        (client, soft) =>
                            new
                            {
                                client.MachineName,
                                client.OsName,
                                client.OsVersion,
                                IpAddress = client.Network?.IpAddress ?? string.Empty,
                                MacAddress = client.Network?.MacAddress ?? string.Empty,
                                Software = soft
                            })
                    .Where(x => x.Software.Publisher == "SYRATO EDV Ing. Büro GmbH" || x.Software.Publisher == "EurotaxGlass's Österreich GmbH" ||
                                x.Software.Publisher == "GCS Garage + Carrosserie System GmbH")
                    .GroupBy(x => new { x.Software.Name, x.Software.Version }, (k, v) => new { Product = k, Clients = v })
                    .OrderBy(x => x.Product.Name)
                    .ToArray();

                // Groups the PCs without the client by name and IP, keeping one entry per distinct
                // product.
                var notSyratoUmaxSellezo = GetPcsWithoutSellezo()
                    .GroupBy(x => new { x.Name, x.Ip }, (k, v) => new { Key = k, Values = v.DistinctBy(p => p.Product) })
                    .ToArray();

                const string dblLine = "++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++";
                const string singleLine = "------------------------------------------------------------------------";
                var summary = new StringBuilder();
                summary.AppendLine(dblLine);
                summary.AppendLine("  1. Programmübersicht");
                summary.AppendLine(dblLine);
                foreach (var syratoProduct in syratoProducts)
                    summary.AppendLine($@"  {syratoProduct.Product.Name,-30}{syratoProduct.Product.Version,-24}{syratoProduct.Clients.Count(),5}");

                // The string holds two newlines and `AppendLine` adds a third, leaving blank lines
                // between sections.
                summary.AppendLine("\n\n");
                summary.AppendLine(dblLine);
                summary.AppendLine("  2. Arbeitsplätze mit installierten Programmen");
                summary.AppendLine(dblLine);
                summary.AppendLine();

                foreach (var c in clients)
                {
                    // Shortens "Microsoft Windows" to "Win" so the OS name fits the 42-column
                    // field. `OsName` and `Hardware` are read without null checks.
                    summary.AppendLine($@"{c.MachineName,-30}{c.OsName.Replace("Microsoft Windows", "Win"),-42}");
                    summary.AppendLine($@"{c.Network?.IpAddress ?? string.Empty,-30}{c.Network?.MacAddress ?? string.Empty,-42}");
                    summary.AppendLine("Prozessor: " + c.Hardware.CpuName);
                    summary.AppendLine("Arbeitsspeicher: " + c.Hardware.TotalMemory);
                    summary.AppendLine();
                    foreach (var s in c.Software.Where(s => s.Publisher == "SYRATO EDV Ing. Büro GmbH" || s.Publisher == "EurotaxGlass's Österreich GmbH" ||
                                                            s.Publisher == "GCS Garage + Carrosserie System GmbH"))
                        summary.AppendLine("  " + s.Name + " " + s.Version);

                    summary.AppendLine(singleLine);
                }

                summary.AppendLine("\n\n");
                summary.AppendLine(dblLine);
                summary.AppendLine("  3. Programme und Arbeitsplätze auf denen diese installiert sind");
                summary.AppendLine(dblLine);
                summary.AppendLine();

                foreach (var syratoProduct in syratoProducts)
                {
                    summary.AppendLine(syratoProduct.Product.Name + " " + syratoProduct.Product.Version);

                    foreach (var s in syratoProduct.Clients)
                        summary.AppendLine($@"  {s.MachineName,-29} {s.OsName.Replace("Microsoft Windows", "Win"),-40}");

                    summary.AppendLine(singleLine);
                }

                // Section 4 appears only when there is at least one such PC.
                if (notSyratoUmaxSellezo.Any())
                {
                    summary.AppendLine("\n\n");
                    summary.AppendLine(dblLine);
                    summary.AppendLine("  4. Arbeitsplätze mit SYRATO-Software ohne installiertem SELLEZO-Client");
                    summary.AppendLine(dblLine);
                    summary.AppendLine();

                    foreach (var pc in notSyratoUmaxSellezo)
                    {
                        summary.AppendLine(pc.Key.Name + " " + pc.Key.Ip + ": ");

                        foreach (var software in pc.Values)
                            summary.AppendLine($@"  {software.Product,-29}");

                        summary.AppendLine(singleLine);
                    }
                }

                return summary.ToString();
            }
        }

        /// <summary>
        /// Passes the configuration reader's app settings through unchanged.
        /// </summary>
        public Dictionary<string, string> GetAppSettings()
        {
            return _configReader.GetAppSettings();
        }

        /// <summary>
        /// Each count calls the full query behind it, so one overview runs four separate lookups.
        /// </summary>
        public OverviewDto GetOverview()
        {
            return new OverviewDto
            {
                ClientsCount = GetClients().Count(),
                UpdatesCount = GetAvailableUpdates().Count(),
                UsersCount = GetUsers().Count(),
                RolesCount = GetRoles().Count()
            };
        }

        /// <summary>
        /// Removal proceeds in order: the persisted client, the cached name list, the WCF factory,
        /// then the SignalR entry. An exception at any step is logged and swallowed, and the later
        /// steps are skipped.
        /// </summary>
        public void DeleteClient(string machineName)
        {
            try
            {
                _commandProcessor.Process(new DeleteClientCommand(machineName));
                var machineNames = _memoryCache.Get<List<string>>("clientNames");
                // Matches case-insensitively, so every casing of the name is removed from the
                // cached list.
                machineNames.RemoveAll(x => x.Equals(machineName, StringComparison.OrdinalIgnoreCase));
                // Re-adds the same list under "clientNames" with no expiry.
                _memoryCache.Add("clientNames", machineNames, DateTimeOffset.MaxValue);
                lock (_clientChannelFactoriesLock)
                {
                    _clientChannelFactories.Remove(machineName);
                }
                _serverSvcSignalR.RemoveClient(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m("Fehler beim Löschen des Clients '{0}'\n{1}", machineName, exception.Message), exception);
            }
        }
    }
}
