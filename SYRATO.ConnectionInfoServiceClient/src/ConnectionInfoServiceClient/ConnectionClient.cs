using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionManager.Components.SyratoSqlConnectionStringBuilder;
using SYRATO.ConnectionManager.Contracts.DataContracts;

namespace SYRATO.ConnectionInfoServiceClient
{
    /// <summary>
    /// ConnectionManager-Client: liefert die beim Verbindungsinformationsdienst konfigurierten Verbindungen.
    /// Die Ergebnisse werden je DatabaseType zwischengespeichert, bis ClearConnectionInfoCache aufgerufen
    /// oder die Dienstadresse geändert wird.
    /// </summary>
    public class ConnectionClient : IConnectionClient
    {
        private readonly CommunicationHelper _communicationHelper;
        private readonly SyratoSqlConnectionStringBuilder _connectionStringBuilder;
        private readonly ConcurrentDictionary<DatabaseType, ConfigIdentifier[]> _connectionInfoCache = new ConcurrentDictionary<DatabaseType, ConfigIdentifier[]>();

        public ConnectionClient(CommunicationHelper communicationHelper, SyratoSqlConnectionStringBuilder connectionStringBuilder)
        {
            _communicationHelper = communicationHelper;
            _connectionStringBuilder = connectionStringBuilder;
        }

        public ConfigIdentifier[] GetConfiguredConnections()
        {
            return GetConfiguredConnectionsByType(DatabaseType.Invalid);
        }

        /// <summary>
        /// Der DatabaseType ist die Anwendungs-ID der Verbindungen; Invalid liefert alle.
        /// </summary>
        public ConfigIdentifier[] GetConfiguredConnectionsByType(DatabaseType databaseType)
        {
            return _connectionInfoCache.GetOrAdd(databaseType, type =>
            {
                var connections = _communicationHelper.Execute(channel => type == DatabaseType.Invalid
                    ? channel.GetConnections()
                    : channel.GetConnectionsByAppId((int) type));
                return (connections ?? Enumerable.Empty<ConnectionInfo>())
                    .Select(c => new ConfigIdentifier {ConfigName = c.Name, Identifier = _connectionStringBuilder.Build(c.ConnectionString)})
                    .ToArray();
            });
        }

        public EndpointAddress GetConnectionServiceAddressFromAppConfig()
        {
            return _communicationHelper.GetServerAddress();
        }

        public void SaveConnectionServiceAddressToAppConfig(EndpointAddress endpointAddress)
        {
            _communicationHelper.SaveServerAddress(endpointAddress);
            ClearConnectionInfoCache();
        }

        public void RemoveConnectionServiceAddressSetting()
        {
            _communicationHelper.RemoveServerAddress();
            ClearConnectionInfoCache();
        }

        public void ClearConnectionInfoCache()
        {
            _connectionInfoCache.Clear();
        }

        public IEnumerable<EndpointDiscoveryMetadata> FindAllConnectionInfoServices()
        {
            return _communicationHelper.FindAllConnectionInfoServices();
        }
    }
}
