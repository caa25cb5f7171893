using System.Collections.Generic;

namespace SYRATO.SELLEZO.OperationContracts_.SignalR
{
    /// <summary>
    /// Maps the machine names of connected ClientServices to their SignalR connection ids.
    /// </summary>
    public interface IConnectionIdToClientStore
    {
        (bool removed, string machineName) TryRemoveClientByConnectionId(string contextConnectionId);

        void AddOrUpdateClient(string contextConnectionId, string machineName);

        void RegisterServerSvc(string machineName, string connectionId);

        string GetServerSvcConnectionId();

        (bool found, string connectionId) TryGetConnectionIdByName(string machineName);

        IReadOnlyList<string> GetConnectedClients();

        IEnumerable<string> GetConnectionIdsByName(IEnumerable<string> machineNames);

        (bool found, string machineName) TryGetMachineNameById(string contextConnectionId);
    }
}
