/*
 * Reports, for each configured SQL Server database, the last full, differential and log backup
 * times, the server's default backup folder, and the recovery model. Both public methods get the
 * host connections from the injected collector. They run one query per host over its sysadmin
 * connection string, then keep or join only the databases listed for that host, matching names
 * without regard to case. Backup data comes from msdb's backup history pivoted by backup type, and
 * recovery models come from sys.databases in master. The two private row classes are Dapper
 * targets whose property names must match the query column aliases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using Dapper;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlMaintenanceInformationManager : ISqlMaintenanceInformationManager
    {
        readonly IServerAndDatabaseCollector _serverAndDatabaseCollector;
        private readonly ILog _log = LogManager.GetLogger<SqlMaintenanceInformationManager>();

        public SqlMaintenanceInformationManager(IServerAndDatabaseCollector serverAndDatabaseCollector)
        {
            _serverAndDatabaseCollector = serverAndDatabaseCollector;
        }

        /// <summary>
        /// Uses the collector method named WithoutExceptions. A host with a null sysadmin
        /// connection still yields one entry per listed database, with all backup dates empty, so
        /// every configured database appears in the result.
        /// </summary>
        public IEnumerable<SqlMaintenanceInformation> GetDatabaseInformation()
        {
            var information = _serverAndDatabaseCollector.GetAllDefinedDatabaseConnectionsWithoutExceptions();
            var result = new List<SqlMaintenanceInformation>();

            foreach (var instance in information)
            {
                var backupInformations =
                    GetBackupInformationsFromInstance(instance.SysAdminConnectionToHost, instance.Databases);
                // The backup query returns every database on the server, so a row is kept only
                // when its name is in the host's database list, compared case-insensitively in the
                // current culture; e.g. a row named SALES is kept when the list holds sales.
                result.AddRange(backupInformations
                        .Where(backupInfo =>
                            instance.Databases.FirstOrDefault(x =>
                                x.Equals(backupInfo.DatabaseName, StringComparison.CurrentCultureIgnoreCase)) != null)
                        .Select(backupInfo => new SqlMaintenanceInformation
                        {
                            DatabaseName = backupInfo.DatabaseName,
                            Instance = instance.Instance,
                            LastBackupDiffential = backupInfo.LastBackupDifferential,
                            LastBackupFull = backupInfo.LastBackupFull,
                            LastBackupLog = backupInfo.LastBackupLog,
                            HostName = instance.Hostname,
                            BackupPath = backupInfo.BackupPath
                        }));
            }

            return result;
        }

        /// <summary>
        /// Builds one SqlDatabaseInformation per database listed under each defined connection. Any
        /// failure, from the collector or from SQL, is logged and rethrown, so the caller still
        /// sees it.
        /// </summary>
        public IEnumerable<SqlDatabaseInformation> GetAllConfiguredDatabases()
        {
            try
            {
                var databaseConnections = _serverAndDatabaseCollector.GetAllDefinedDatabaseConnections();
                var databaseInformations = new List<SqlDatabaseInformation>();

                foreach (var databaseConnection in databaseConnections)
                {

            // One query per host fetches the recovery models of all its listed databases at once,
            // rather than one round trip per database.
            var recoveryModelInfos =
                        GetRecoveryModels(databaseConnection.Databases, databaseConnection.SysAdminConnectionToHost);
                foreach (var database in databaseConnection.Databases)
                {
                    // Names are matched after lowercasing both sides. A database missing from
                    // sys.databases, or on a host without a sysadmin connection, gets recovery
                    // model 0, a value sys.databases itself never reports.
                    databaseInformations.Add(SqlDatabaseInformation.Create(databaseConnection.Hostname,
                        databaseConnection.Instance,
                        database,
                        recoveryModelInfos
                            .FirstOrDefault(x =>
                                string.Equals(x.Name.ToLower(), database.ToLower()))?.RecoveryModel ?? 0));
    }
                }

                return databaseInformations;
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        /// <summary>
        /// Returns an empty list for a blank connection string, so callers fall back to the default
        /// recovery model instead of failing.
        /// </summary>
        private List<RecoveryModelInfo> GetRecoveryModels(List<string> databases,
            string sqlConnectionStringWithSysAdminPriviledges)
        {
            if (string.IsNullOrWhiteSpace(sqlConnectionStringWithSysAdminPriviledges))
            {
                return new List<RecoveryModelInfo>();
            }

            var sqlConnectionString =
                new System.Data.SqlClient.SqlConnectionStringBuilder(sqlConnectionStringWithSysAdminPriviledges);
            // sys.databases is queried unqualified, so the catalog is forced to master whatever
            // database the configured string names.
            sqlConnectionString.InitialCatalog = "master";

            using (var sqlConnection = new System.Data.SqlClient.SqlConnection(sqlConnectionString.ToString()))
            {
                var parameters = new DynamicParameters();
                // Dapper expands the list parameter into one SQL parameter per name for the IN
                // clause.
                parameters.Add("databases", databases);
                sqlConnection.Open();
                return sqlConnection
                    .Query<RecoveryModelInfo>(
                        "SELECT [name] as Name, recovery_model as RecoveryModel FROM sys.databases where [name] IN @databases",
                        parameters)
                    .ToList();
            }
        }

        private List<BackupInformation> GetBackupInformationsFromInstance(string connectionString,
            List<string> instanceDatabases)
        {
            // Only null counts as a missing connection here; an empty or whitespace string goes on
            // to the connection string builder.
            if (connectionString == null)
            {
                return instanceDatabases.Select(x => new BackupInformation {DatabaseName = x}).ToList();
            }

            var sqlConnectionString = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
            // backupset is referenced without a database prefix, so the connection must start in
            // msdb for the query to find it.
            sqlConnectionString.InitialCatalog = "msdb";

            using (var sqlConnection = new System.Data.SqlClient.SqlConnection(sqlConnectionString.ConnectionString))
            {
                const string sqlQueryString = @"  SELECT  name as DatabaseName ,
                                       d AS 'LastBackupFull' ,
                                       i AS 'LastBackupDifferential' ,
                                       l AS 'LastBackupLog'
                             FROM    ( SELECT    db.name ,
                                                 type ,
                                                 backup_finish_date
                                       FROM      master.sys.databases db
                                       LEFT OUTER JOIN backupset a ON a.database_name = db.name
                                    ) AS Sourcetable 
                            PIVOT 
                                ( MAX(backup_finish_date) FOR type IN ( D, I, L ) ) AS MostRecentBackup";


                var backupInformations = sqlConnection
                    .Query<BackupInformation>(sqlQueryString)
                    .ToList();
                // The backup folder is read over a separate connection built from the unmodified
                // connection string and applied to every row. When it is blank, BackupPath stays
                // null.
                var backupPath = GetBackupPath(connectionString);

                if (string.IsNullOrWhiteSpace(backupPath))
                {
                    return backupInformations;
                }

                foreach (var backupInformation in backupInformations)
                {
                    backupInformation.BackupPath = backupPath;
                }

                return backupInformations;
            }
        }

        /// <summary>
        /// Dapper row for the recovery model query; Name and RecoveryModel match the column
        /// aliases.
        /// </summary>
        class RecoveryModelInfo
        {
            public string Name { get; set; }
            public int RecoveryModel { get; set; }
        }

        /// <summary>
        /// Dapper row for the pivoted backup query; the three dates are nullable because a backup
        /// type with no history yields null.
        /// </summary>
        class BackupInformation
        {
            public string DatabaseName { get; set; }
            public DateTime? LastBackupFull { get; set; }
            public DateTime? LastBackupDifferential { get; set; }
            public DateTime? LastBackupLog { get; set; }
            public string BackupPath { get; set; }
        }

        /// <summary>
        /// Reads the instance's BackupDirectory registry value through xp_instance_regread and
        /// returns it, or null when the query yields no row.
        /// </summary>
        private string GetBackupPath(string connectionString)
        {
            using (var sqlConnection = new System.Data.SqlClient.SqlConnection(connectionString))
            {
                const string sqlQueryString = @"DECLARE @path nvarchar(4000)
                            EXECUTE [master].dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory', @path OUTPUT
                            select @path ";

                var backupPath = sqlConnection
                    .Query<string>(sqlQueryString)
                    .FirstOrDefault();

                return backupPath;
            }
        }
    }
}
