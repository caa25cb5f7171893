using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Client
{
    using Server = SYRATO.SELLEZO.SharedContracts_.DataContracts.Server;

    [ServiceContract]
    public interface IFileStoreClient
    {
        [OperationContract]
        List<FileItem> FetchFilesFromServer(SearchCriteriaDto searchCriteriaDto);

        [OperationContract]
        FileStoreProgress PostProgress(Guid taskId);

        [OperationContract]
        List<FileStoreProgress> AllClientsProgress(SearchCriteriaDto searchCriteriaDto);

        [OperationContract]
        List<Server> GetServerList();

        [OperationContract]
        string FileStoreServerUrl();

        [OperationContract]
        void DeleteAllFilesInSyratoSellezoFolder();

        [OperationContract]
        void DeleteCurrentInstalledSetupFromSyratoSellezoFolder(string fileNameToDelete);
    }
}
