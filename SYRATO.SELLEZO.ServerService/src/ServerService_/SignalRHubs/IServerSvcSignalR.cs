using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerService_.SignalRHubs
{
    /// <summary>
    /// Raised when the SignalR side writes a protocol entry; ServerSvcCore keeps and stores it.
    /// </summary>
    public delegate void ProtocolEntryWritten(object sender, ProtocolEntryWrittenArgs args);

    public class ProtocolEntryWrittenArgs : EventArgs
    {
        public ProtocolDto ProtocolDto { get; set; }
    }

    /// <summary>
    /// The server's SignalR client (ServerSvcSignalR) as ServerSvcCore and ServerHostSvc use it: it reaches the
    /// client services through the server's own hubs.
    /// </summary>
    public interface IServerSvcSignalR
    {
        event ProtocolEntryWritten ProtocolEntryWritten;

        void InitSignalRProxy();
        void BroadcastServerShutdown();

        void Install(string machineName, Guid fileId);
        void InstallWithLogOff(string machineName, Guid fileId);
        void InstallAll(Guid fileId);
        void InstallAllWithLogOff(Guid fileId);
        void InstallClientsWithLogOff(IEnumerable<string> clients, Guid fileId);
        void ShowLogOffWarningToClient(string machineName, string mailSentTo);
        bool SendUpdateNotificationEmail(string mailBody);

        void LogOffUsers(string machineName);
        void GetUserSessionsOfMachine(string machineName);
        void GetUserSessionsOfFile(Guid fileId);
        void GetAllUserSessions();
        void RestartAll();
        void Restart(string machineName);
        void Shutdown(string machineName);
        void StartVncServer(string machineName);
        void ChangeAllServerAddresses(string address);
        void RestartService(string machineName);
        void CancelTask(string machineName);
        void BroadcastMessageToClient(string user, string message);

        void RefreshAllClientsInfo();
        void RefreshClientInfo(string machineName);
        void RefreshUpdateableClientsStatus(IEnumerable<string> products);
        void RefreshInstallableClientsStatus(IEnumerable<string> products);
        void GetClientRegAsmPossible(string machineName);
        void SendClientHeartbeat(string machineName);

        IEnumerable<FileInformationDto> GetAvailableUpdates(IEnumerable<SoftwareDto> softwareDtos);
        IEnumerable<FileInformationDto> GetAllAvailableUpdates(IEnumerable<SoftwareDto> softwareDtos);
        ClientExtendedDto GetClientDetails(string machineName);
        IEnumerable<ClientDto> GetClients();
        void UpdateClient(ClientDto client);
        void UpdateClientStatus(ClientWithStatus clientWithStatus);
        void RemoveClient(string machineName);
    }
}
