using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// Operations the ServerService calls on a ClientService (net.tcp).
    /// </summary>
    [ServiceContract]
    public interface IServerSvcToClientSvc
    {
        [OperationContract]
        void SendClientInfo();

        [OperationContract]
        void Install(FileInformationDto fileInformation);

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> LogOffUsers();

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> GetUserSessions();

        [OperationContract]
        void Restart();

        [OperationContract]
        void Shutdown();

        [OperationContract]
        void StartVncServer();

        [OperationContract]
        void ChangeServerAddress(string address);

        [OperationContract]
        bool RestartService();

        [OperationContract]
        void CancelTasks();

        [OperationContract]
        void BroadcastMessageToClient(string user, string message);

        [OperationContract]
        bool TestConnectionToClient();

        [OperationContract]
        ClientStatus GetStatus();

        [OperationContract]
        void BroadcastServerShutdown();
    }
}
