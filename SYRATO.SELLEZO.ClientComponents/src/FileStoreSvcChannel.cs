using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ClientComponents_;

/// <summary>
/// Channel to the server's file store service at the endpoint the hub hands out.
/// </summary>
public class FileStoreSvcChannel : ClientBase<IFileStoreService>, IFileStoreService
{
    public FileStoreSvcChannel(EndpointAddress endpoint)
        : base(CreateBinding(endpoint.Uri), endpoint)
    {
    }

    private static Binding CreateBinding(Uri uri)
    {
        return uri.Scheme == Uri.UriSchemeHttps
            ? new BasicHttpsBinding { MaxReceivedMessageSize = int.MaxValue }
            : new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
    }

    public List<FileItem> GetList(SearchCriteriaDto searchCriteriaDto) => Channel.GetList(searchCriteriaDto);

    public FileStoreProgress GetProgress(Guid taskId) => Channel.GetProgress(taskId);

    public List<FileStoreProgress> GetAllClientProgress(SearchCriteriaDto searchCriteriaDto) => Channel.GetAllClientProgress(searchCriteriaDto);
}
