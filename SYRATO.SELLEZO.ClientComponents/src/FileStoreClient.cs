/*
 * Gives the client access to the server's file store service. Each of the three file store
 * operations first asks the SignalR hub, through FileStoreServerUrl, for the current endpoint URL.
 * It then opens a FileStoreSvcChannel to that URL and forwards the call. Failures are logged at
 * trace level and replaced by an empty result. GetServerList passes straight through to the
 * SignalR client's scope servers.
 */
using SYRATO.SELLEZO.OperationContracts_.Client;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.Server;

namespace SYRATO.SELLEZO.ClientComponents_;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
public partial class FileStoreClient : IFileStoreClient
{
    private readonly IClientSvcSignalR _clientSvcSignalR;
    private readonly IEndpointsClientService _endpointsClientService;
    private readonly ILog _log = LogManager.GetLogger<FileStoreClient>();

    public FileStoreClient(IClientSvcSignalR clientSvcSignalR, IEndpointsClientService endpointsClientService)
    {
        _clientSvcSignalR = clientSvcSignalR;
        _endpointsClientService = endpointsClientService;
    }

    public List<FileItem> FetchFilesFromServer(SearchCriteriaDto searchCriteriaDto)
    {
        // The URL lookup runs outside the try, so a failing hub call propagates to the caller;
        // only endpoint creation and the remote call are caught.
        var httpsFileStoreServiceUrl = FileStoreServerUrl();

        EndpointAddress endpoint = null;
        try
        {
            // An empty URL from the lookup makes the Uri inside EndpointAddress throw, so the
            // caller gets the empty list.
            endpoint = new EndpointAddress(httpsFileStoreServiceUrl);
            var fss = new FileStoreSvcChannel(endpoint);
            return fss.GetList(searchCriteriaDto);
        }
        catch (Exception ex)
        {
            _log.Trace(m => m($"Fehler bei {nameof(FetchFilesFromServer)}. Zu verwendende Url ist: {httpsFileStoreServiceUrl}"), ex);
        }
        
        return new List<FileItem>();
    }

    /// <summary>
    /// Same sequence as FetchFilesFromServer; on failure the caller gets a new FileStoreProgress
    /// with default values rather than null.
    /// </summary>
    public FileStoreProgress PostProgress(Guid taskId)
    {
        var httpsFileStoreServiceUrl = FileStoreServerUrl();

        EndpointAddress endpoint = null;
        try
        {
            endpoint = new EndpointAddress(httpsFileStoreServiceUrl);
            var fss = new FileStoreSvcChannel(endpoint);
            return fss.GetProgress(taskId);
        }
        catch (Exception ex)
        {
            _log.Trace(m => m($"Fehler bei {nameof(PostProgress)}. Zu verwendende Url ist: {httpsFileStoreServiceUrl}"), ex);
        }
        return new FileStoreProgress();
    }

    public List<FileStoreProgress> AllClientsProgress(SearchCriteriaDto searchCriteriaDto)
    {
        var httpsFileStoreServiceUrl = FileStoreServerUrl();

        EndpointAddress endpoint = null;
        try
        {
            endpoint = new EndpointAddress(httpsFileStoreServiceUrl);
            var fss = new FileStoreSvcChannel(endpoint);
            var fileStoreProgress = fss.GetAllClientProgress(searchCriteriaDto);

            return fileStoreProgress;

        }
        catch (Exception ex)
        {
            _log.Trace(m => m($"Fehler bei {nameof(AllClientsProgress)}. Zu verwendende Url ist: {httpsFileStoreServiceUrl}"), ex);
        }

        return new List<FileStoreProgress>();
    }

    public List<Server> GetServerList()
    {
        return _clientSvcSignalR.GetScopeServers();
    }

    /// <summary>
    /// Calls the hub method GetStoreService for the IFileStoreService endpoint, with a fresh
    /// request id per call and UseSignalR set to the inverse of UseWcf. A null hub reply, a null
    /// inner response or an error response each give an empty string. Any other response is cast to
    /// StoreServiceResponseOkEmpty, so a different subtype throws InvalidCastException; otherwise
    /// its EndpointUrl is returned.
    /// </summary>
    public string FileStoreServerUrl()
    {
        var storeServiceResopnse = _clientSvcSignalR.CallHubMethod<StoreServiceResponse, dynamic>(new StoreServiceRequest
        {
            RequestId = Guid.NewGuid(),
            MethodName = "GetStoreService",
            ServiceContractName = nameof(IFileStoreService),
            UseSignalR = !_clientSvcSignalR.UseWcf

        }, null)?.StoreServiceResponse;
        switch (storeServiceResopnse)
        {
            case null:
                {
                    _log.Warn(m => m("Kein FileStoreService gefunden - {0}", storeServiceResopnse));
                    return string.Empty;
                }
            case StoreServiceResponseError errorResponse:
                {
                    _log.Error(m => m("Fehler im Aufruf GetStoreService oder InvokeFileStoreService: {0}: ", errorResponse.ErrorMessage));
                    return string.Empty;
                }
            default:
                {
                    var response = (StoreServiceResponseOkEmpty)storeServiceResopnse;
                    _log.Debug(m => m("EmptyResponse {0}", response.Message));
                    return response.EndpointUrl;
                }
        }
    }
}
