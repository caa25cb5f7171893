/*
 * Keeps two case-insensitive concurrent maps between SignalR connection ids and machine names, one
 * for each direction, plus the connection id of the single server service. AddOrUpdateClient and
 * TryRemoveClientByConnectionId change both maps together, so a machine name points at its latest
 * connection and that connection points back at the name. The lookup methods only read. ModuleInit
 * registers this as a singleton, so every hub instance shares this state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using SYRATO.SELLEZO.OperationContracts_.SignalR;

namespace SYRATO.SELLEZO.SignalRComponents_
{
    internal class ConnectionIdToClientStore : IConnectionIdToClientStore
    {
        /// <summary>
        /// Keyed by connection id, with the connection's machine name as the value; with
        /// OrdinalIgnoreCase, keys that differ only in case are one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _connectedClientsById = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keyed by machine name, so "PC1" and "pc1" share one entry holding the current connection
        /// id.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _connectedClientsByName = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly ILog _log = LogManager.GetLogger<ConnectionIdToClientStore>();
        /// <summary>
        /// Empty until RegisterServerSvc runs; the hub's SendClient and SendClientStatus treat an
        /// empty or whitespace value as no server connected.
        /// </summary>
        private string _serverSvcConnectionId = string.Empty;

        /// <summary>
        /// Removes Client from ConnectedClients as identified by connectionId and returns machineName for reference
        /// </summary>
        /// <param name="contextConnectionId"></param>
        /// <returns></returns>
        public (bool removed, string machineName) TryRemoveClientByConnectionId(string contextConnectionId)
        {
            // On a miss, machineName comes back null and neither map is touched.
            if (!_connectedClientsById.TryRemove(contextConnectionId, out var machineName))
            {
                return (false, machineName);
            }

            // Reports removed only when the name entry was also present; by this point the id
            // entry is already gone.
            return (_connectedClientsByName.TryRemove(machineName, out _), machineName);
        }

        /// <summary>
        /// Adds Client to ConnectedClients, or updates if already present
        /// </summary>
        /// <param name="contextConnectionId"></param>
        /// <param name="machineName"></param>
        public void AddOrUpdateClient(string contextConnectionId, string machineName)
        {
            _log.Trace(m => m("{0} aufgerufen mit params {1} {2}", nameof(AddOrUpdateClient), contextConnectionId, machineName));

            // For a new name this adds the entry and returns contextConnectionId itself; for a
            // known name it returns the old connection id.
            var existingConnectionId = _connectedClientsByName.GetOrAdd(machineName, contextConnectionId);

            // Example: PC1 is mapped to A and reconnects as B; GetOrAdd returned A, so this swaps
            // A for B, the next line drops A from the id map, and the last line maps B to PC1. For
            // a new name both ids are equal, so the update changes nothing.
            _connectedClientsByName.TryUpdate(machineName, contextConnectionId, existingConnectionId);

            _connectedClientsById.TryRemove(existingConnectionId, out _);

            _connectedClientsById.TryAdd(contextConnectionId, machineName);
        }

        /// <summary>
        /// Stores the ConnectionId to the _serverSvcConnectionId property for later use when a client wants to register to the server
        /// </summary>
        /// <param name="machineName"></param>
        /// <param name="connectionId"></param>
        public void RegisterServerSvc(string machineName, string connectionId)
        {
            // Last call wins; only one server service connection is held at a time.
            _serverSvcConnectionId = connectionId;
        }

        /// <summary>
        /// Provides the connectionId for the _serverSvcConnectionId property for later use when a client wants to register to the server
        /// </summary>
        public string GetServerSvcConnectionId()
        {
            return _serverSvcConnectionId;
        }

        /// <summary>
        /// Returns connectionId for machineName
        /// <remarks>Useful if you need just the signalR connection for a client, which you send a message to</remarks>
        /// </summary>
        /// <param name="machineName"></param>
        /// <returns></returns>
        public (bool found, string connectionId) TryGetConnectionIdByName(string machineName)
        {
            var found = _connectedClientsByName.TryGetValue(machineName, out var connectionId);

            return (found, connectionId);
        }

        /// <summary>
        /// Returns List of Clients which are currently connected to Server
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<string> GetConnectedClients()
        {
            // Copies the keys into an array, so the result is a snapshot that later connects or
            // disconnects do not change.
            return _connectedClientsByName.Keys.ToArray();
        }

        /// <summary>
        /// Returns ConnectionIds for MachineNames
        /// </summary>
        public IEnumerable<string> GetConnectionIdsByName(IEnumerable<string> machineNames)
        {
            // Runs lazily, so lookups happen as the caller enumerates. An unknown name yields
            // null, which keeps each output at the same position as its input.
            foreach (var machineName in machineNames)
            {
                _connectedClientsByName.TryGetValue(machineName, out var connectionId);

                yield return connectionId;
            }
        }

        /// <summary>
        /// Returns machineName for connectionId
        /// </summary>
        /// <param name="contextConnectionId"></param>
        /// <returns></returns>
        public (bool found, string machineName) TryGetMachineNameById(string contextConnectionId)
        {
            var found = _connectedClientsById.TryGetValue(contextConnectionId, out var machineName);

            return (found, machineName);
        }
    }
}
