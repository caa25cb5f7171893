using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Client
{
    /// <summary>
    /// Operations the ClientService calls on the ServerService (net.tcp).
    /// </summary>
    [ServiceContract]
    public interface IClientSvcToServerSvc
    {
        [OperationContract]
        bool Connect(string machineName, ClientStatus status);

        [OperationContract]
        void Disconnect(string machineName);

        [OperationContract]
        void SendClient(ClientDto client);

        [OperationContract]
        void TaskEventRecordWritten(TaskEventRecordDto taskEventRecord);

        [OperationContract]
        void BroadcastMessageToServer(string user, string message);

        [OperationContract]
        void SendClientStatus(ClientWithStatus clientWithStatus);

        [OperationContract]
        void SendInstalledSyratoSoftwares(IEnumerable<SoftwareDto> softwareDtos, string machineName);

        [OperationContract]
        void SendAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo);
    }
}
