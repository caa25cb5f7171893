using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface IDiscovery
    {
        IEnumerable<ServiceInfo> GetCachedWcfServicesInfo(int waitTime);

        IEnumerable<ServiceInfo> GetWcfServicesInfo(int waitTime);
    }
}
