using System;
using System.Collections.Generic;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;

namespace SYRATO.PCSv2Clients.ApiClient
{
    /// <summary>
    /// Client des PCSv2-Dienstes: jede Operation wird als gleichnamige Methode über den
    /// <see cref="IApiRestClient"/> an den Server geschickt. Operationen ohne Parameter senden wie die
    /// anderen SYRATO-Clients eine neue Guid als Body.
    /// </summary>
    public class PCSv2Client : IPCSv2Client
    {
        private readonly IApiRestClient _restClient;

        public PCSv2Client(IApiRestClient restClient)
        {
            _restClient = restClient;
        }

        public IEnumerable<AppConfiguration> GetAppConfigurations()
        {
            return _restClient.SendRequest<List<AppConfiguration>>(nameof(GetAppConfigurations), Guid.NewGuid());
        }

        public AppConfiguration GetAppConfiguration(AppIdAndVersion appIdAndVersion)
        {
            return _restClient.SendRequest<AppConfiguration>(nameof(GetAppConfiguration), appIdAndVersion);
        }

        public IEnumerable<CommonConfiguration> GetCommonConfigurations()
        {
            return _restClient.SendRequest<List<CommonConfiguration>>(nameof(GetCommonConfigurations), Guid.NewGuid());
        }

        public CommonConfiguration GetCommonConfiguration(string name)
        {
            return _restClient.SendRequest<CommonConfiguration>(nameof(GetCommonConfiguration), name);
        }

        public IEnumerable<Product> GetProducts()
        {
            return _restClient.SendRequest<List<Product>>(nameof(GetProducts), Guid.NewGuid());
        }

        public IEnumerable<ConnectionType> GetConnectionTypes()
        {
            return _restClient.SendRequest<List<ConnectionType>>(nameof(GetConnectionTypes), Guid.NewGuid());
        }

        public IEnumerable<Permission> GetPermissions()
        {
            return _restClient.SendRequest<List<Permission>>(nameof(GetPermissions), Guid.NewGuid());
        }
    }
}
