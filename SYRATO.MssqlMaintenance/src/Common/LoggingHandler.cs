/*
 * Writes, reads and prunes maintenance log rows held in the ErrorLog and CommandLog tables.
 * Writing uses an already open connection supplied by the caller. Reading and pruning fan out over
 * the servers returned by the collector that have a non-blank sysadmin connection string, each
 * redirected to the SyratoMaintenanceObjects database. Reading gathers the last month of ErrorLog
 * rows from each server, and a failing server is logged and adds nothing. Pruning deletes rows
 * older than six months, but the first failure ends the loop for all remaining servers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Common.Logging;
using Dapper;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public class LoggingHandler : ILoggingHandler
    {
        private readonly IServerAndDatabaseCollector _serverAndDatabaseCollector;
        /// <summary>
        /// One logger shared by every method; the read and prune paths report failures here instead
        /// of throwing.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger<LoggingHandler>();

        public LoggingHandler(IServerAndDatabaseCollector serverAndDatabaseCollector)
        {
            _serverAndDatabaseCollector = serverAndDatabaseCollector;
        }

        /// <summary>
        /// Both arguments are checked for null before the connection state, so a null entry is
        /// reported even when the connection is also null; a connection that exists but is not open
        /// is rejected.
        /// </summary>
        public void CreateLogEntry(SqlConnection connection, LogEntrySqlMaintenance logEntrySqlMaintenance)
        {
            if (logEntrySqlMaintenance == null)
            {
                throw new ArgumentNullException(nameof(logEntrySqlMaintenance));
            }

            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            if (connection.State != ConnectionState.Open)
            {
                // InvalidOperationException: Mono's System.Web has no System.Web.Management.SqlExecutionException.
                throw new InvalidOperationException("Connection is not opened");
            }

            var queryParams = new DynamicParameters();
            queryParams.Add("databaseName", logEntrySqlMaintenance.DatabaseName);
            // The enum is sent as its integer value, so the Type column holds numbers, not names.
            queryParams.Add("type", (int)logEntrySqlMaintenance.Type);
            queryParams.Add("message", logEntrySqlMaintenance.Message);
            queryParams.Add("time", logEntrySqlMaintenance.Time);

            const string queryString = "INSERT INTO [dbo].[ErrorLog] ([DatabaseName],[Message],[Time],[Type]) VALUES (@databaseName,@message,@time,@type)";
            connection.Execute(queryString, queryParams);
        }

        /// <summary>
        /// Concatenates the per-server results in collector order; unreachable servers are already
        /// reduced to empty lists by GetLogEntryFromConnectionString, so only a failure inside the
        /// collector call escapes.
        /// </summary>
        public IEnumerable<LogEntrySqlMaintenance> GetAllLogEntries()
        {
            var databaseConnections = GetAllMaintenanceDatabases();
            var list = new List<LogEntrySqlMaintenance>();
            foreach (var databaseConnection in databaseConnections)
            {
                list.AddRange(GetLogEntryFromConnectionString(databaseConnection));
            }

            return list;
        }

        /// <summary>
        /// A single try wraps the whole loop, so an error on the second of five servers leaves
        /// servers three to five unpruned until the next call; the error is logged and not
        /// rethrown.
        /// </summary>
        public void ShortenLog()
        {
            try
            {
                var databaseConnections = this.GetAllMaintenanceDatabases();
                foreach (var databaseConnection in databaseConnections)
                {
                    this.DeleteLogEntries(databaseConnection);
                }
            }
            catch (Exception e)
            {
                this._log.Error(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// The connection is never opened here; Dapper opens a closed connection for each Execute
        /// and closes it again.
        /// </summary>
        private void DeleteLogEntries(string connectionString)
        {
            using (IDbConnection conn = new SqlConnection(connectionString))
            {
                var queryParams = new DynamicParameters();
                // The cutoff is midnight six months before today, and AddMonths moves a day that
                // does not exist in the target month to that month's last day.
                queryParams.Add("dateFilter", DateTime.Today.Date.AddMonths(-6));

                // The two tables are filtered on different columns, EndTime and Time, against the
                // same cutoff; if the first delete fails the second never runs.
                conn.Execute("DELETE FROM CommandLog WHERE EndTime < @dateFilter", queryParams);
                conn.Execute("DELETE FROM ErrorLog WHERE Time < @dateFilter", queryParams);
            }
        }

        private List<LogEntrySqlMaintenance> GetLogEntryFromConnectionString(string connectionString)
        {
            try
            {
                using (IDbConnection conn = new SqlConnection(connectionString))
                {
                    var queryParams = new DynamicParameters();
                    // DateTime.Now.Date equals DateTime.Today, so this is midnight one month back;
                    // rows stamped exactly at that moment are included because of the >=
                    // comparison.
                    queryParams.Add("dateFilter", DateTime.Now.Date.AddMonths(-1));

                    // SELECT * relies on Dapper mapping result columns to LogEntrySqlMaintenance
                    // properties by name; a column with no matching property is ignored.
                    var queryString = @"SELECT * FROM ErrorLog WHERE Time >= @dateFilter";

                    return conn.Query<LogEntrySqlMaintenance>(queryString, queryParams).ToList();
                }
            }
            catch (Exception e)
            {
                this._log.Error(m => m(e.Message), e);
            }

            // Reached only when the query threw, so one unreachable server turns into an empty
            // list and does not stop GetAllLogEntries.
            return new List<LogEntrySqlMaintenance>();
        }

        /// <summary>
        /// One connection per server with a sysadmin connection string, pointed at the
        /// SyratoMaintenanceObjects database where the log tables live.
        /// </summary>
        private List<string> GetAllMaintenanceDatabases()
        {
            // The builder keeps every other setting of the sysadmin string and only replaces the
            // initial catalog; entries whose sysadmin string is null, empty or whitespace are
            // dropped before the builder is created.
            return _serverAndDatabaseCollector.GetAllDefinedDatabaseConnectionsWithoutExceptions()
                .Where(con => !String.IsNullOrWhiteSpace(con.SysAdminConnectionToHost)).ToList().Select(instance =>
                    new SqlConnectionStringBuilder(instance.SysAdminConnectionToHost)
                    {
                        InitialCatalog = "SyratoMaintenanceObjects"
                    }.ConnectionString).ToList();
        }
    }
}
