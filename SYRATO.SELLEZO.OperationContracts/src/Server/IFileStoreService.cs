using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// The file store service whose endpoint the server hub hands to the ClientService.
    /// </summary>
    [ServiceContract]
    public interface IFileStoreService
    {
        [OperationContract]
        List<FileItem> GetList(SearchCriteriaDto searchCriteriaDto);

        [OperationContract]
        FileStoreProgress GetProgress(Guid taskId);

        [OperationContract]
        List<FileStoreProgress> GetAllClientProgress(SearchCriteriaDto searchCriteriaDto);
    }
}
