using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.Client;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// The whole ServerService: ServerSvc forwards every call to the core through it.
    /// </summary>
    [ServiceContract]
    public interface IServerSvc : IClientSvcToServerSvc, IServerAppToServerSvc
    {
        [OperationContract]
        IEnumerable<UpdateableClientDto> GetUpdateableClientsDetecting(IEnumerable<string> products);

        [OperationContract]
        IEnumerable<InstallableClientDto> GetInstallableClientsDetecting(IEnumerable<string> products);

        [OperationContract]
        void AddFile(FileInformationDto fileInformation);

        [OperationContract]
        FileInformationDto GetFileInformation(Guid id);

        [OperationContract]
        void TransmitAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol);

        [OperationContract]
        void TransmitConvertedLicenses(LicensePackageDto licensePackage);

        [OperationContract]
        IEnumerable<AcceptanceProtocol> GetAllAcceptanceProtocols();

        [OperationContract]
        IEnumerable<Language> GetActiveLanguages();

        [OperationContract]
        IEnumerable<Language> GetDefaultLanguages();

        [OperationContract]
        void BroadcastServerShutdown();

        [OperationContract]
        PingResponse Ping();

        [OperationContract]
        void InstallAll(Guid fileId);

        [OperationContract]
        void BroadcastMessageToClient(string user, string message);

        [OperationContract]
        void ChangeAllServerAddresses(string address);

        [OperationContract]
        void RefreshAllClientsInfo();

        [OperationContract]
        void SendClientHeartbeat(string machineName);

        [OperationContract]
        void ShowLogOffWarningToClient(string machineName);
    }
}
