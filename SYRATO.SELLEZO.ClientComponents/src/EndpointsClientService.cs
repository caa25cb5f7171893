/*
 * Serves the list of service endpoints the client can reach. It asks the SignalR client for the
 * server host and the configured scope, passes both to the service info collector and returns its
 * list. Any exception is logged and turns into an empty list, so callers get no fault from this
 * service.
 */
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;

namespace SYRATO.SELLEZO.ClientComponents_;

/// <summary>
/// A single instance handles all calls concurrently, so it keeps no per-call state; only the
/// readonly injected collaborators are shared.
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
public class EndpointsClientService : IEndpointsClientService
{
    private readonly ILog _log = LogManager.GetLogger<EndpointsClientService>();
    private readonly IClientSvcSignalR _clientSvcSignalR;
    private readonly IServiceInfoCollector _serviceInfoCollector;

  
    public EndpointsClientService(IClientSvcSignalR clientSvcSignalR, IServiceInfoCollector serviceInfoCollector)
    {
        _clientSvcSignalR = clientSvcSignalR;
        _serviceInfoCollector = serviceInfoCollector;
    }

    public List<ServiceInfo> GetEndpoints()
    {
        try
        {
            _log.Trace(m => m("{0} wird aufgerufen.", "GetEndpoints"));
            var serverHostName = _clientSvcSignalR.GetServerAddressHost();
            var configuredScope = _clientSvcSignalR.GetScope();
            var serviceInfoDtos = _serviceInfoCollector.Collect(configuredScope, serverHostName);
            return serviceInfoDtos;
        }
        catch (Exception ex)
        {
            _log.Error(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", "EndpointsClientService"), ex);
            return new List<ServiceInfo>();
        }
        
    }
}
