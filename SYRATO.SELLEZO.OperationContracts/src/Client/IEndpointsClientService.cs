using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Client
{
    /// <summary>
    /// Lists the service endpoints a ClientService knows of.
    /// </summary>
    [ServiceContract]
    public interface IEndpointsClientService
    {
        [OperationContract]
        List<ServiceInfo> GetEndpoints();
    }
}
