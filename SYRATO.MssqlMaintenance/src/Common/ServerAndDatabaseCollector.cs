/*
 * Collects the SQL Server instances and databases that maintenance covers, as lists of connection
 * data. Connection types and connections come from the connection info service over a pipe
 * channel. Only connections whose application id belongs to a database-kind type are kept, then
 * converted and grouped by host and instance. The SELLEZO database, fetched through the query
 * processor, is merged in, and master and msdb are added where a sysadmin connection exists.
 * Configured database exceptions can then strip single databases or whole instances. Each public
 * call queries the service again and builds a new list.
 */
using Common.Logging;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.MssqlMaintenance.Extensions;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;

namespace SYRATO.MssqlMaintenance.Common
{
	public class ServerAndDatabaseCollector : IServerAndDatabaseCollector
	{
		private readonly IQueryProcessor _queryProcessor;
		private readonly ISqlMaintenanceSettingsManager _settingsManager;

		private readonly ILog _log = LogManager.GetLogger<ServerAndDatabaseCollector>();

		/// <summary>
		/// Lazy so the pipe channel factory is built on first registry access, not at construction.
		/// Each channel is closed after its call (Execute), so it holds no session of the service.
		/// </summary>
		private readonly Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>>
            _connectionInfoServiceAdminClientChannelFactory =
                new Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>>(() =>
		                ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(
			                ServiceAddresses.ConnectionInfoServiceAdminPipeClient));

		/// <summary>
		/// Reading Value builds the factory on first use; later calls reuse the same factory while
		/// each caller creates its own channel.
		/// </summary>
		private ChannelFactory<IConnectionInfoServiceAdminClient> ConnectionInfoServiceAdminClientChannelFactory =>
			_connectionInfoServiceAdminClientChannelFactory.Value;

        public ServerAndDatabaseCollector(IQueryProcessor queryProcessor, ISqlMaintenanceSettingsManager settingsManager)
		{
			_queryProcessor = queryProcessor;
			_settingsManager = settingsManager;
		}

		/// <summary>
		/// Runs the same pipeline as GetAllDefinedDatabaseConnections, then applies exceptions to
		/// that list in place. A null DatabaseExceptions setting becomes null through ?., which
		/// RemoveDatabaseExceptions treats as nothing to remove.
		/// </summary>
		public IReadOnlyList<SqlInstanceInformation> GetAllDefinedDatabaseConnectionsWithoutExceptions()
		{
			var connections = GetAllConfiguredConnections();

			var sellezoConnection = _queryProcessor.Process(new global::SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.GetSellezoDatabaseInformationQuery());

			// AddSellezoDatabase changes and returns the list it is given, so the later steps all
			// work on the same list instance.
			var sellezoAddedConnection = AddSellezoDatabase(connections, sellezoConnection);

			var systemDatabasesAdded = AddSystemDatabases(sellezoAddedConnection);

			// Order matters: exceptions are removed last, so they can also exclude the SELLEZO
			// database and master or msdb.
			return RemoveDatabaseExceptions(systemDatabasesAdded, _settingsManager.GetSettings().DatabaseExceptions?.ToList());
		}

		/// <summary>
		/// Returns grouped instances with SELLEZO, master and msdb added, but with no exceptions
		/// removed.
		/// </summary>
		public List<SqlInstanceInformation> GetAllDefinedDatabaseConnections()
		{
			var connections = GetAllConfiguredConnections();

			var sellezoConnection = _queryProcessor.Process(new global::SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.GetSellezoDatabaseInformationQuery());

			var sellezoAddedConnection = AddSellezoDatabase(connections, sellezoConnection);

			return AddSystemDatabases(sellezoAddedConnection);
		}

		/// <summary>
		/// Returns plain ConnectionInfo entries, not grouped by instance, taken from a fixed set of
		/// application ids and limited to default connections.
		/// </summary>
		public List<ConnectionInfo> GetAllDefinedDefaultSyratoDatabaseConnections()
		{
			var connections = GetAllConfiguredDefaultConnections();

			var sellezoConnection = _queryProcessor.Process(new global::SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.GetSellezoDatabaseInformationQuery());

			// Unlike AddSellezoDatabase, here the SELLEZO connection is added as a default connection,
			// with no duplicate check.
			// A null query result leaves the list unchanged, as in AddSellezoDatabase.
			if (sellezoConnection != null)
				connections.Add(new ConnectionInfo("SELLEZO", 184000, sellezoConnection.ConnectionString, true));

			return connections; 
		}

		/// <summary>
		/// Changes the given list in place; a null or empty list comes back unchanged. Only
		/// instances with a non-blank sysadmin connection string get master and msdb.
		/// </summary>
		internal List<SqlInstanceInformation> AddSystemDatabases(List<SqlInstanceInformation> connections)
		{
			if (connections == null || !connections.Any())
			{
				return connections;
			}

			foreach (var systemDatabase in connections)
			{
				if (!string.IsNullOrWhiteSpace(systemDatabase.SysAdminConnectionToHost))
				{
					AddDatabaseInfo(systemDatabase, "master");
					AddDatabaseInfo(systemDatabase, "msdb");
				}
			}

			return connections;
		}

		private void AddDatabaseInfo(
            SqlInstanceInformation hostInstance,
			string database)
		{
			// The check ignores case under the current culture, so an instance already listing
			// "MASTER" does not get a second master entry.
			var db = hostInstance.Databases.FirstOrDefault(x => string.Equals(x, database, StringComparison.CurrentCultureIgnoreCase));

			if (db != null)
			{
				return;
			}

			hostInstance.Databases.Add(database);
			// Copies the instance's first connection string and changes only Initial Catalog, so
			// the new string keeps that string's server and credentials. First throws when
			// ConnectionStrings is empty.
			var conString = new SqlConnectionStringBuilder(hostInstance.ConnectionStrings.First())
							{
								InitialCatalog = database
							}
							.ConnectionString;

			hostInstance.ConnectionStrings.Add(conString);
		}

		private List<SqlInstanceInformation> GetAllConfiguredConnections()
		{
			// Two separate channels are created: one lists the database-kind types, the other
			// lists the connections filtered by those application ids.
			var connectionTypes = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel()
                .Execute(x => x.GetConnectionTypes())
				.Where(x => x.Kind == Kind.Database)
				.Select(k => k.ApplicationId)
				.ToList();

			// Grouping example: connections for databases A and B on the same host and instance
			// become one entry with Databases [A, B]. The sysadmin and default strings come from
			// the first connection flagged that way, or are null. Distinct compares names and
			// strings by exact, case-sensitive match. The application id is taken from the group's
			// first connection.
			return ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().Execute(x => x.GetConnections())
				.Where(b => connectionTypes.Contains(b.ApplicationId))
				.Select(ci => ci.ToDbConnectionsWithAdditionalInfo())
				.GroupBy(e => new
				{
					Hostname = e.Hostname,
					Instance = e.Instance
				}, (k, v) => new
				{
					Key = k,
					Values = v.ToList()
				})
				.Select(p => new SqlInstanceInformation(
					p.Key.Hostname,
					p.Key.Instance,
					p.Values.FirstOrDefault(x => x.ConnectionWithSysAdminPriviledges)?.ConnectionString,
					p.Values.FirstOrDefault(x => x.Default)?.ConnectionString,
					p.Values.Select(d => d.Database).Distinct().ToList(),
					p.Values.Select(c => c.ConnectionString).Distinct().ToList(),
					p.Values.Select(x => x.ApplicationId).FirstOrDefault())
				)
				.ToList();

		}

		private List<ConnectionInfo> GetAllConfiguredDefaultConnections()
		{
			// Only connections with one of these application ids and IsDefault set are returned,
			// with no conversion or grouping.
			var connectionTypes = new List<int> {9000, 195001, 156000};

			return ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().Execute(x => x.GetConnections())
				.Where(b => connectionTypes.Contains(b.ApplicationId) && b.IsDefault)
				.ToList();
        }

		/// <summary>
		/// Uses the same filter as GetAllConfiguredConnections but returns one entry per
		/// connection, without grouping.
		/// </summary>
		public IReadOnlyList<DbConnectionsWithAdditionalInfo> GetConnectionsWithAdditionalInfos()
		{
			var connectionTypes = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().Execute(x => x.GetConnectionTypes())
				.Where(x => x.Kind == Kind.Database)
				.Select(k => k.ApplicationId).ToList();

			var connections = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().Execute(x => x.GetConnections())
				.Where(b => connectionTypes.Contains(b.ApplicationId))
				.Select(ci => ci.ToDbConnectionsWithAdditionalInfo()).ToList();

			return connections;
		}

		/// <summary>
		/// Changes the given list in place. Null or empty exceptions, or a null list, return the
		/// input unchanged.
		/// </summary>
		internal List<SqlInstanceInformation> RemoveDatabaseExceptions(
            List<SqlInstanceInformation> connections,
            List<SqlDatabaseInformation> databaseExceptions)
		{
			if (databaseExceptions == null ||
                !databaseExceptions.Any() ||
                connections == null)
			{
				return connections;
			}

			foreach (var exception in databaseExceptions)
			{
				// Only the first instance whose HostAndInstance matches exactly is affected.
				// List.Remove drops one case-sensitive occurrence of the name.
				connections.FirstOrDefault(x => string.Equals(
                        x.HostAndInstance,
                        exception.HostAndInstance))?
                    .Databases.Remove(exception.DatabaseName);

				// A connection string matches only if it contains the text ";Initial
				// Catalog=<name>;", ignoring case. Only the first match is taken.
				var connectionStringToRemove = connections.FirstOrDefault(x => string.Equals(
                        x.HostAndInstance, exception.HostAndInstance))?
                    .ConnectionStrings.FirstOrDefault(x => x.ToUpper().Contains((";Initial Catalog=" + exception.DatabaseName + ";").ToUpper()));

				if (!string.IsNullOrWhiteSpace(connectionStringToRemove))
				{
					connections.FirstOrDefault(x => string.Equals(x.HostAndInstance, exception.HostAndInstance))?.ConnectionStrings.Remove(connectionStringToRemove);
				}

				// An instance left with no databases is removed entirely. For example, an instance
				// listing only App loses App here and is then dropped from the list.
				if (connections.FirstOrDefault(x => string.Equals(x.HostAndInstance, exception.HostAndInstance)) != null 
                    && !connections.FirstOrDefault(x => string.Equals(x.HostAndInstance, exception.HostAndInstance)).Databases.Any())
				{
					connections.Remove(connections.FirstOrDefault(x => string.Equals(x.HostAndInstance, exception.HostAndInstance)));
				}
			}

			return connections;
		}

		/// <summary>
		/// Changes and returns the given list. A null SELLEZO result leaves it untouched.
		/// </summary>
		internal List<SqlInstanceInformation> AddSellezoDatabase(
            List<SqlInstanceInformation> connections,
            SqlDatabaseInformationWithConnectString sellezoConnection)
		{
            if (sellezoConnection == null)
            {
                return connections;
            }

            // The SELLEZO connection goes in with application id 184000 and is not marked as default.
            var connectionInfoSellezo = new ConnectionInfo("SELLEZO", 184000, sellezoConnection.ConnectionString, false)
                .ToDbConnectionsWithAdditionalInfo();

            // The instance is matched by an exact comparison of HostAndInstance after converting
            // the SELLEZO connection.
            var hostDbDefined = connections.FirstOrDefault(x =>
                string.Equals(x.HostAndInstance, connectionInfoSellezo.HostAndInstance));

            // Unknown instance: a new entry is created with only the SELLEZO database, no default
            // connection, and a sysadmin connection only when the SELLEZO connection itself has those
            // rights.
            if (hostDbDefined == null)
            {
                connections.Add(
                    new SqlInstanceInformation(
                        connectionInfoSellezo.Hostname,
                        connectionInfoSellezo.Instance,
                        connectionInfoSellezo.ConnectionWithSysAdminPriviledges
                            ? connectionInfoSellezo.ConnectionString
                            : null,
                        null,
                        new List<string> { connectionInfoSellezo.Database },
                        new List<string> { connectionInfoSellezo.ConnectionString },
                        184000));
            }
            else
            {
                // This database check is case-sensitive, unlike the case-insensitive check in
                // AddDatabaseInfo.
                var database = hostDbDefined.Databases.FirstOrDefault(x => string.Equals(x, connectionInfoSellezo.Database));

                // SELLEZO database already listed, so nothing is added and no duplicate connection
                // string appears.
                if (database != null)
                {
                    return connections;
                }

                // The database name and its connection string are appended together, so the
                // instance's Databases and ConnectionStrings both gain the SELLEZO entry.
                hostDbDefined.Databases.Add(connectionInfoSellezo.Database);
                hostDbDefined.ConnectionStrings.Add(connectionInfoSellezo.ConnectionString);
            }

            return connections;
		}
	}
}
