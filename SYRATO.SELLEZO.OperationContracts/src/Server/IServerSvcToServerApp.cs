using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// Notifications of the ServerService to the admin web app.
    /// </summary>
    [ServiceContract]
    public interface IServerSvcToServerApp
    {
        [OperationContract]
        void TaskEventRecordWritten(string machineName);

        [OperationContract]
        void SendClientStatus(ClientWithStatus clientWithStatus);

        [OperationContract]
        void ClientDataUpdated(string machineName);

        [OperationContract]
        void SendUserSessions(IEnumerable<UserAccountWithConnectionState> userAccountWithConnectionStates, string machineName);

        [OperationContract]
        void SendServiceRestartResult(bool serverRestartResult, string machineName);

        [OperationContract]
        void SendClient(ClientExtendedDto client);

        [OperationContract]
        void SendClientRegAsmPossible(bool regAsmPossible, string machineName);

        [OperationContract]
        void SendClientHeartbeat(string machineName);

        [OperationContract]
        void SendClientSoftware(IEnumerable<SoftwareDto> software, string machineName);

        [OperationContract]
        void SendAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo);

        [OperationContract]
        void BroadcastMessageToServer(string user, string message);
    }
}
