/*
 * Keeps an in-memory registry of named connections and of one default connection per application
 * id, filled from a query when the object is built. Every change is written through to storage
 * with a command. Reads are answered from the two dictionaries only. When an application id has no
 * default, a service URL is built instead: for application id 196000 from the configured IP, and
 * for other ids from the "ConnectionTypes" configuration plus the scheme and host of an existing
 * default HTTP service connection. It also lists SQL Server instances, their databases and the
 * available connection types.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Linq;
using Common.Logging;
using SYRATO.CommonExtensions;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using LazyCache;
using Newtonsoft.Json;

namespace SYRATO.SELLEZO.ServerComponents_.ConnectionManager
{
    public class ConnectionInfoServiceCore : IConnectionInfoService, IConnectionInfoServiceAdminClient, IConnectionInfoServiceClient
    {
        private readonly ICommandProcessor _commandProcessor;
        private readonly IQueryProcessor _queryProcessor;
        private readonly IPCSv2Client     _pcsV2;
        private readonly IAppCache        _appCache;

        /// <summary>
        /// Keyed by connection name, so two connections with the same name cannot coexist and a
        /// later add replaces the earlier one.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConnectionBase> _connections =
            new ConcurrentDictionary<string, ConnectionBase>();
        /// <summary>
        /// Maps an application id to the name of its default connection; the name is resolved
        /// through _connections, so both dictionaries must stay in step.
        /// </summary>
        private readonly ConcurrentDictionary<int, string>            _defaults    =
            new ConcurrentDictionary<int, string>();

        private readonly ILog _log = LogManager.GetLogger<ConnectionInfoServiceCore>();

        public ConnectionInfoServiceCore(ICommandProcessor commandProcessor, IQueryProcessor queryProcessor, IPCSv2Client pcsV2
            , IAppCache appCache)
        {
            _commandProcessor = commandProcessor;
            _queryProcessor   = queryProcessor;
            _pcsV2 = pcsV2;
            _appCache = appCache;
            // Loading runs inside the constructor, so creating the service already queries storage
            // and fails if that query fails.
            LoadConnectionData();
        }

        /// <summary>
        /// The query result is buffered with ToArray because it is enumerated twice, once for all
        /// connections and once for the defaults among them.
        /// </summary>
        private void LoadConnectionData()
        {
            var connections = _queryProcessor.Process(new GetConnectionInfosQuery()).ToArray();

            OverwriteConnections(connections);
            OverwriteDefaults(connections
                .Where(x =>
                    x.IsDefault)
            );
        }

        /// <summary>
        /// Clears first, so defaults missing from the input are dropped; if two entries for one
        /// application id are flagged as default, the later one wins.
        /// </summary>
        private void OverwriteDefaults(IEnumerable<ConnectionInfo> defaultConnectionInfos)
        {
            _defaults.Clear();
            foreach (var def in defaultConnectionInfos)
            {
                _defaults.AddOrUpdate(def.ApplicationId, def.Name, (key, anyValue) => def.Name);
            }
        }

        /// <summary>
        /// Clears first, so this replaces the whole registry; for duplicate names the last entry
        /// wins.
        /// </summary>
        private void OverwriteConnections(IEnumerable<ConnectionBase> connectionInfos)
        {
            _connections.Clear();
            foreach (var connectionInfo in connectionInfos)
            {
                _connections.AddOrUpdate(connectionInfo.Name, connectionInfo,
                    (key, data) => connectionInfo);
            }
        }

        /// <summary>
        /// Builds fresh ConnectionInfo objects on each enumeration, with IsDefault worked out from
        /// _defaults at that moment.
        /// </summary>
        public IEnumerable<ConnectionInfo> GetConnections()
        {
            return _connections.Select(x =>
                new ConnectionInfo(x.Value.Name, x.Value.ApplicationId, x.Value.ConnectionString,
                    IsDefault(x.Value)));
        }

        public IEnumerable<ConnectionInfo> GetConnectionsByAppId(int applicationId)
        {
            return _connections
                .Where(data => data.Value.ApplicationId == applicationId)
                .Select(x =>
                    new ConnectionInfo(x.Value.Name, x.Value.ApplicationId, x.Value.ConnectionString,
                        IsDefault(x.Value)));
        }

        /// <summary>
        /// With no default registered, an estimated service URL is returned, which may be an empty
        /// string. If a default is registered but its connection is gone, this throws
        /// KeyNotFoundException. Otherwise it returns the stored string with leading and trailing
        /// spaces removed.
        /// </summary>
        public string GetDefaultConnectionString(int applicationId)
        {

            if (!_defaults.TryGetValue(applicationId, out var name))
            {
                var estimatedServiceUrl = EstimatedServiceUrl(applicationId);
                return estimatedServiceUrl;
            }

            if (_connections.TryGetValue(name, out var connection))
            {
                var result = connection.ConnectionString;

                if (!string.IsNullOrWhiteSpace(result))
                {
                    // Trim(' ') strips only space characters, not tabs or line breaks.
                    result = result.Trim(' ');
                }

                return result;
            }

            throw new KeyNotFoundException("Die als Default eingetragene Verbindung existiert nicht.");
        }

        /// <summary>
        /// Caches the result for five minutes, so new product versions show up only after the entry
        /// expires.
        /// </summary>
        private Version GetVcsVersion()
        {
            var cacheKey = nameof(ConnectionInfoServiceCore) + ".VcsVersion";
            var vcsVersion = _appCache.Get<Version>(cacheKey);
            if (vcsVersion != null)
            {
                return vcsVersion;
            }

            // Falls back to 1.0.0 when application id 9000 has no versions. Otherwise it takes the
            // highest, e.g. 2.79 and 2.81 give 2.81, which passes the 2.80 checks in the callers.
            var result = new Version(1,0,0);
            var productVersions = _queryProcessor.Process(new GetProductVersionsByApplicationIdQuery(9000));
            if (productVersions.Any())
            {
                result = productVersions.OrderByDescending(x => x).First();
            }
                
            _appCache.Add(cacheKey, result, DateTimeOffset.Now.AddMinutes(5));
            return result;

        }

        private string EstimatedServiceUrl(int applicationId)
        {
            try
            {
                // Application id 196000 does not use the connection type configuration; below
                // version 2.80 it gets an empty string, otherwise a rabbitmq address on port 5801
                // of the configured IP.
                if (applicationId == 196000)
                {
                    var vcsVersion = GetVcsVersion();

                    if (vcsVersion < new Version(2, 80))
                        return string.Empty;

                    var ip = ServiceAddresses.GetConfiguredIp();
                    return "rabbitmq://sa:<password>@" + ip + ":5801";
                }
                // Scheme and host come from a default HTTP service connection, and the path comes
                // from the configured default path of the requested application. The port of that
                // connection is not carried over, because only Scheme, Host and Path are set.
                var allConnectionTypesWithPaths = GetConnectionTypesWithPaths();
                var defaultPath = GetDefaultPath(applicationId, allConnectionTypesWithPaths);
                var descriptorUri = GetUriFromConnectionString(allConnectionTypesWithPaths);
                return new UriBuilder()
                {
                    Scheme = descriptorUri.Scheme,
                    Host = descriptorUri.Host,
                    Path = defaultPath
                }.ToString();
            }
            catch (Exception e)
            {
                _log.Trace(m => m("EstimatedServiceUrl(): Default Host konnte nicht bestimmt werden"), e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when no entry for the application id has a non-blank
        /// DefaultPath; EstimatedServiceUrl catches it.
        /// </summary>
        private static string GetDefaultPath(int applicationId,
            IEnumerable<ConnectionTypeWithPath> connectionTypes)
        {
            return connectionTypes
                .Where(x => 
                    x.ApplicationId == applicationId &&
                    !string.IsNullOrWhiteSpace(x.DefaultPath))
                .ToArray()
                .First()
                .DefaultPath;
        }

        private UriBuilder GetUriFromConnectionString(
            IEnumerable<ConnectionTypeWithPath> connectionTypes)
        {
            var connectionsInfo = GetConnections()
                .ToArray()
                .Where(x => x.IsDefault);

            var services = connectionTypes.Where(x => x.Kind == Kind.Service);

            var applicationIdsOfServices = services.Select(x => x.ApplicationId);

            var filteredConnectionInfos = connectionsInfo
                .Where(x => applicationIdsOfServices.Contains(x.ApplicationId))
                .ToArray()
                .Where(x => !string.IsNullOrWhiteSpace(x.ConnectionString))
                .ToArray();

            List<ConnectionInfo> httpConnections = ExcludeNonHttpConnections(filteredConnectionInfos);
            if (!filteredConnectionInfos.Any() || !httpConnections.Any())
            {
                var vcsVersion = GetVcsVersion();
                if (vcsVersion < new Version(2, 80))
                    return new UriBuilder(string.Empty);

                var ip = ServiceAddresses.GetConfiguredIp();
                return new UriBuilder("http://" + ip + "/syrato");
            }

            // With several matching HTTP connections, the first in dictionary enumeration order is
            // used, and that order is not defined.
            return new UriBuilder(httpConnections.First().ConnectionString);
        }

        #region PCSv2 via ConnectionService

        private IReadOnlyList<ConnectionTypeWithPath> GetConnectionTypesWithPaths()
        {
            // Reads the common configuration entry "ConnectionTypes" from PCSv2 and deserializes
            // its JSON text into ConnectionTypeWithPath entries.
            var serializedConnectionTypes = _pcsV2.GetCommonConfiguration("ConnectionTypes").Config;
            return JsonConvert.DeserializeObject<IReadOnlyList<ConnectionTypeWithPath>>(serializedConnectionTypes);
        }

        #endregion

        private List<ConnectionInfo> ExcludeNonHttpConnections(
            IEnumerable<ConnectionInfo> connectionInfosWithSetConnectionStrings)
        {
            return
                connectionInfosWithSetConnectionStrings
                    .Where(x => x.ConnectionString.ToUpper().StartsWith("HTTP"))
                    .ToList();
        }

        /// <summary>
        /// FirstOrDefault gives the default key/value pair when no name matches. The IsDefault()
        /// extension check then chooses between building a ConnectionInfo and returning
        /// ConnectionInfo.Unknown.
        /// </summary>
        public ConnectionInfo GetConnectionByName(string name)
        {
            var result = _connections.FirstOrDefault(data => data.Value.Name == name);

            if (!result.IsDefault())
            {
                return new ConnectionInfo(result.Value.Name, result.Value.ApplicationId, result.Value.ConnectionString,
                    IsDefault(result.Value));
            }

            return ConnectionInfo.Unknown;
        }


        /// <summary>
        /// An unknown name yields an empty string instead of an exception; found strings are
        /// space-trimmed as in GetDefaultConnectionString.
        /// </summary>
        public string GetConnectionString(string name)
        {
            var result = _connections.TryGetValue(name, out var connection) ? connection.ConnectionString : string.Empty;
            if (!string.IsNullOrWhiteSpace(result))
            {
                result = result.Trim(' ');
            }

            return result;
        }

        public ConnectionInfo AddOrUpdateConnection(ConnectionBase connectionBase)
        {
            // Must be evaluated before the insert below, since afterwards the new connection
            // itself would make the check false.
            var firstConnectionForAppId =
                _connections.All(connection => connection.Value.ApplicationId != connectionBase.ApplicationId);


            _connections.AddOrUpdate(connectionBase.Name, connectionBase, (key, anyValue) => connectionBase);

            _commandProcessor.Process(new AddOrUpdateConnectionCommand(connectionBase));

            // The first connection stored for an application id becomes its default automatically;
            // later ones need SetAsDefaultConnection.
            if (firstConnectionForAppId) AddOrUpdateDefaultConnection(connectionBase);

            return GetConnectionByName(connectionBase.Name);
        }

        /// <summary>
        /// Throws ArgumentException for an unknown name. Otherwise it replaces the application's
        /// default in memory and in storage, and always returns true.
        /// </summary>
        public bool SetAsDefaultConnection(string name)
        {
            var connectionInfo = GetConnectionByName(name);
            if (connectionInfo == ConnectionInfo.Unknown)
                throw new ArgumentException("Die angegebene Verbindung existiert nicht.");

            AddOrUpdateDefaultConnection(connectionInfo);
            return true;
        }

        /// <summary>
        /// Storage is updated before memory. If the deleted connection was a default, another
        /// connection of the same application, if any remains, is promoted and persisted. If none
        /// remains, the application id is left without a default, so GetDefaultConnectionString
        /// falls back to the estimated URL.
        /// </summary>
        public bool DeleteConnection(string name)
        {
            _commandProcessor.Process(new DeleteConnectionCommand(name));
            _connections.TryRemove(name, out var removedConnection);

            if (_defaults.Values.Contains(name))
            {
                _defaults.TryRemove(removedConnection.ApplicationId, out _);
                var next = _connections.FirstOrDefault(x => x.Value.ApplicationId == removedConnection.ApplicationId).Value;
                if (next != null) AddOrUpdateDefaultConnection(next);
            }

            return true;
        }

        /// <summary>
        /// Updates the in-memory default first, then persists it with a command.
        /// </summary>
        private void AddOrUpdateDefaultConnection(ConnectionBase connection)
        {
            _defaults.AddOrUpdate(connection.ApplicationId, connection.Name,
                (key, anyValue) => connection.Name);

            _commandProcessor.Process(new AddOrUpdateDefaultConnectionCommand(connection));
        }

        /// <summary>
        /// True only when the stored default name for the connection's application id equals the
        /// connection's own name.
        /// </summary>
        private bool IsDefault(ConnectionBase connectionBase)
        {
            if (!_defaults.ContainsKey(connectionBase.ApplicationId)) return false;
            return _defaults[connectionBase.ApplicationId] == connectionBase.Name;
        }

        /// <summary>
        /// Rows from the SQL Server data source enumerator are mapped one to one. A DBNull value
        /// becomes an empty string, false or an empty Version, and IsClustered is true only for the
        /// exact text "true".
        /// </summary>
        public IEnumerable<SqlServerInfo> GetSqlServer()
        {
            return SqlDataSourceEnumerator.Instance.GetDataSources().AsEnumerable().Select(x => new SqlServerInfo
            {
                ServerName = x["ServerName"] != DBNull.Value ? Convert.ToString(x["ServerName"]) : string.Empty,
                InstanceName = x["InstanceName"] != DBNull.Value ? Convert.ToString(x["InstanceName"]) : string.Empty,
                IsClustered = x["IsClustered"] != DBNull.Value && Convert.ToString(x["IsClustered"]) == "true",
                Version = x["Version"] != DBNull.Value ? new Version((string) x["Version"]) : new Version()
            }).ToArray();
        }

        /// <summary>
        /// ToArray materializes the database names while the connection is still open, before the
        /// using block disposes it.
        /// </summary>
        public IEnumerable<string> GetSqlDatabases(string connectionString)
        {
            using (var sqlConnection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                sqlConnection.Open();
                return sqlConnection
                                .GetSchema("Databases").AsEnumerable()
                                .Select(x => Convert.ToString(x["database_name"])).ToArray();
            }
        }

        /// <summary>
        /// Copies the PCSv2 connection types into this service's contract type; a kind with no
        /// mapping makes ConvertKind throw.
        /// </summary>
        public IEnumerable<ConnectionType> GetConnectionTypes()
        {
            return _pcsV2.GetConnectionTypes().ToArray().Select(c => new ConnectionType
                {
                    ApplicationId = c.ApplicationId,
                    Name = c.Name,
                    Kind = ConvertKind(c.Kind)
            }).ToArray();
        }

        private Kind ConvertKind(PCSv2Clients.SharedContracts.Kind kind)
        {
            switch (kind)
            {
                case PCSv2Clients.SharedContracts.Kind.Database:
                    return Kind.Database;
                case PCSv2Clients.SharedContracts.Kind.Client:
                    return Kind.Client;
                case PCSv2Clients.SharedContracts.Kind.Service:
                    return Kind.Service;
                default:
                    throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
            }
        }
    }

    /// <summary>
    /// Target type for the JSON read from the "ConnectionTypes" configuration; DefaultPath supplies
    /// the URL path for estimated service addresses.
    /// </summary>
    public class ConnectionTypeWithPath 
    {
        public int ApplicationId { get; set; }

        public string Name { get; set; }

        public Kind Kind { get; set; }

        public string DefaultPath { get; set; }
    }
}
