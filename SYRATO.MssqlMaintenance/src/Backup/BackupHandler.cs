/*
 * Prepares SQL Server instances for maintenance and runs per-database backups through SQL scripts
 * embedded in the assembly, reporting each outcome by log, e-mail and a call to the online license
 * service. PrepareDatabases walks every collected instance that has a sysadmin connection. On each
 * it creates or updates a maintenance database from the embedded scripts and switches user
 * databases from SIMPLE to FULL recovery. Those databases, plus the ones flagged in the settings,
 * get an immediate full backup, and the flags are then removed from the saved settings.
 * BackupDatabases is the shared worker: over one connection to the maintenance database it runs
 * maintenance suited to the backup type, performs the backup and confirms in msdb that it was
 * recorded. The mail and report helpers catch and log their own failures, so a failed notification
 * does not interrupt a run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Common.Logging;
using Dapper;
using SYRATO.LicensingContracts_;
using SYRATO.MailServiceClient;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.MssqlMaintenance.Enums;
using SYRATO.MssqlMaintenance.Extensions;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Server = Microsoft.SqlServer.Management.Smo.Server;
#pragma warning disable 618

namespace SYRATO.MssqlMaintenance.Backup
{
    /// <summary>
    /// One instance serves both interfaces, so the preparation path calls the public
    /// BackupDatabases directly for its immediate full backups.
    /// </summary>
    internal class BackupHandler : IBackupHandler, IBackupPrerequisitesEstablisher
    {
        private readonly IServerAndDatabaseCollector _serverAndDatabaseCollector;
        private readonly ILoggingHandler _loggingHandler;
        private readonly ISqlMaintenanceSettingsManager _settingsManager;

        private readonly IOnlineLicenseServiceSellezo _onlineLicenseService;
        private readonly IEvsaNex _evsaNex;

        private readonly ILog _log = LogManager.GetLogger<BackupHandler>();
        /// <summary>
        /// Case-insensitive, culture-aware comparison used for every host/instance and
        /// database-name match against the saved backup informations, so 'SALES' and 'sales' count
        /// as the same database.
        /// </summary>
        private const StringComparison ComparisonType = StringComparison.CurrentCultureIgnoreCase;

        public BackupHandler(IServerAndDatabaseCollector serverAndDatabaseCollector,
                             ILoggingHandler loggingHandler,
                             ISqlMaintenanceSettingsManager sqlSettingsManager,
                             IOnlineLicenseServiceSellezo onlineLicenseService,
                             IEvsaNex evsaNex)
        {
            _serverAndDatabaseCollector = serverAndDatabaseCollector;
            _loggingHandler = loggingHandler;
            _settingsManager = sqlSettingsManager;
            _onlineLicenseService = onlineLicenseService;
            _evsaNex = evsaNex;
        }

        public void PrepareDatabases(string maintenanceDbName)
        {
            var settings = _settingsManager.GetSettings();
            // Nothing is prepared when backups are disabled; the same settings object supplies the
            // backup informations handed to every instance.
            if (!settings.BackupEnabled)
            {
                return;
            }
            _log.Trace(m => m("Determine Sql-Instances with administrative connection info provided..."));

            // Materialized once so that the count, the trace and the loop below all work on the
            // same list.
            var serversWithSysAdminPriviledges = _serverAndDatabaseCollector.GetAllDefinedDatabaseConnectionsWithoutExceptions().ToList();
            // Aggregate throws on an empty sequence, so the instance list is only traced when
            // there is at least one entry.
            if (serversWithSysAdminPriviledges.Any())
                _log.Trace(m => m("{0} Sql-Instances determined: {1}",
                                  serversWithSysAdminPriviledges.Count,
                                  serversWithSysAdminPriviledges.Select(x => x.Hostname + (string.IsNullOrWhiteSpace(x.Instance) ? string.Empty : "/" + x.Instance)).Aggregate((a, b) => a + ", " + b)));

            // Each instance gets its own copy of the backup informations via ToList. An exception
            // escaping PrepareHostAndDatabases, for example from creating the maintenance
            // database, ends this loop for the remaining instances.
            serversWithSysAdminPriviledges.ForEach(information => PrepareHostAndDatabases(information, maintenanceDbName, settings.BackupInformations.ToList()));
        }

        private void PrepareHostAndDatabases(SqlInstanceInformation sqlInstanceInformation, string maintenanceDbName, List<SqlBackupInformation> backupInformations)
        {
            _log.Trace(m => m("Create Maintenance-database '{0} on instance {1} if not exists and update scripts if nescessary...", maintenanceDbName, sqlInstanceInformation.Hostname + (string.IsNullOrWhiteSpace(sqlInstanceInformation.Instance) ? string.Empty : "/" + sqlInstanceInformation.Instance)));

            // Without a sysadmin connection string nothing can be done on this instance. An error
            // mail with DatabaseBackupType.NotSpecified goes out if an address is configured, and
            // SendErrorEmail sends that type as the bare message. The failure is then reported via
            // SendInfoToOls and logged, and the instance is skipped.
            if (string.IsNullOrWhiteSpace(sqlInstanceInformation.SysAdminConnectionToHost))
            {
                var message = "Fehler beim Vorbereiten der Datenbank.";
                var settings = _settingsManager.GetSettings();
                SendErrorEmail(DatabaseBackupType.NotSpecified, maintenanceDbName, message, settings.Signalisation.EmailForFailedBackups);
                var olsLogMessage = "Backup fehlgeschlagen!\nFehler beim Herstellen der Verbindung zum Datenbank-Server!\nFehlermeldung: " + message;
                SendInfoToOls(olsLogMessage, sqlInstanceInformation.HostAndInstance, maintenanceDbName);
                _log.Error(m => m(olsLogMessage));
                return;
            }

            // 1. vorhandene Wartungs-Datenbank überprüfen und ggf. erstellen / aktualisieren
            SetupMaintenanceDatabase(sqlInstanceInformation.SysAdminConnectionToHost, maintenanceDbName);

            // 1.1 Recovery Mode der Wartungsdatenbank auf Simple stellen
            SwitchMaintenanceDatabaseToSimple(sqlInstanceInformation.SysAdminConnectionToHost, maintenanceDbName);

            // 2. Recoverymodes der Datenbanken auf Volle SqlBackupInformation stellen und ggf. Sofortbackup für neue Datenbanken durchführen
            _log.Trace(m => m("Modify recovery model and create initial backup for the following databases {0} of instance {1} if nescessary...", string.Join(", ", sqlInstanceInformation.Databases), sqlInstanceInformation.Hostname + (string.IsNullOrWhiteSpace(sqlInstanceInformation.Instance) ? string.Empty : "/" + sqlInstanceInformation.Instance)));
            // The host key is Hostname or Hostname/Instance. It must match the HostAndInstance
            // stored in the backup informations, case-insensitively, for this instance's flagged
            // databases to be picked up. The maintenance database must already exist here because
            // BackupDatabases connects to it.
            PrepareDatabasesOnHostForMaintenance(sqlInstanceInformation.SysAdminConnectionToHost, maintenanceDbName, sqlInstanceInformation.Databases, backupInformations, sqlInstanceInformation.Hostname + (string.IsNullOrWhiteSpace(sqlInstanceInformation.Instance) ? string.Empty : "/" + sqlInstanceInformation.Instance));
        }

        /// <summary>
        /// Reads recovery_model of the maintenance database from sys.databases on master and
        /// switches it to SIMPLE only when the value is 1 (FULL). BULK_LOGGED (2) and SIMPLE (3)
        /// are left alone, and a missing database yields the default 0 from FirstOrDefault, so
        /// nothing is altered.
        /// </summary>
        private void SwitchMaintenanceDatabaseToSimple(string sysAdminConnectionToHost, string maintenanceDbName)
        {
            var connStr = new SqlConnectionStringBuilder(sysAdminConnectionToHost) { InitialCatalog = "master" };
            using (var connection = new SqlConnection(connStr.ToString()))
            {
                const string sql = "SELECT recovery_model as RecoveryModel FROM sys.databases where [name] = @database";
                var p = new DynamicParameters();
                p.Add("database", maintenanceDbName);

                var mode = connection.Query<int>(sql, p).ToList().FirstOrDefault();

                if (mode == 1)
                {
                    // A database name cannot be a parameter in ALTER DATABASE, so it is
                    // bracket-quoted with ] doubled; a name like a]b becomes [a]]b].
                    connection.Execute("ALTER DATABASE [" + maintenanceDbName.Replace("]", "]]") + "] SET RECOVERY SIMPLE;");
                }
            }
        }

        /// <summary>
        /// Creates the maintenance database from master if sys.databases lacks it, then reconnects
        /// with that database as initial catalog and runs the embedded script collection through
        /// SMO.
        /// </summary>
        private void SetupMaintenanceDatabase(string sqlConnectionStringWithSysAdminPriviledges, string maintenanceDbName)
        {
            var connStr = new SqlConnectionStringBuilder(sqlConnectionStringWithSysAdminPriviledges) { InitialCatalog = "master" };

            using (var connection = new SqlConnection(connStr.ToString()))
            {
                var parameters = new DynamicParameters();
                parameters.Add("name", maintenanceDbName);
                // The existence test uses a parameter, but CREATE DATABASE needs a literal
                // identifier, hence the escaped bracket name.
                connection.Execute("if not exists(select 1 from sys.databases where name=@name) create database [" + maintenanceDbName.Replace("]", "]]") + "];", parameters);
            }

            // Reuses the same builder so that server and credentials stay identical; only the
            // catalog changes to the database ensured above.
            connStr.InitialCatalog = maintenanceDbName;

            using (var connection = new SqlConnection(connStr.ToString()))
            {
                // SMO wraps the existing SqlConnection, so the scripts from GetOlaScripts run on
                // it; their USE lines have already been rewritten to this database.
                var smoServer = new Server(new ServerConnection(connection));
                smoServer.ConnectionContext.ExecuteNonQuery(GetOlaScripts(maintenanceDbName));
            }
        }

        /// <summary>
        /// Collects the maintenance solution script and then the error-log table script, in that
        /// order, both rewritten to target maintenanceDbName, each added through
        /// AddScriptContentIfNotEmpty.
        /// </summary>
        private StringCollection GetOlaScripts(string maintenanceDbName)
        {
            var scripts = new StringCollection();
            scripts.AddScriptContentIfNotEmpty(MaintenanceSolutionScript(maintenanceDbName));
            scripts.AddScriptContentIfNotEmpty(ErrorLogTableScript(maintenanceDbName));
            return scripts;
        }

        /// <summary>
        /// Builds the diagnostic script that GetErrorText runs when a backup is missing. Both
        /// substitutions depend on the exact text in CheckBackupPossible.sql; if a literal differs,
        /// Replace leaves the script's own value in place. The database name has single quotes
        /// doubled (O'Brien becomes O''Brien) because it lands inside a string literal. backupType
        /// is inserted as given and comes from GetErrorText as FULL, DIFF or LOG.
        /// </summary>
        private string CheckBackupPossibleScript(string database, string backupType)
        {
            return FileContent("CheckBackupPossible.sql")
                .Replace("SET @CurrentDatabaseName = 'VCS_DSGVO';", "SET @CurrentDatabaseName = '" + database.Replace("'", "''") + "';")
                .Replace("set @CurrentBackupType = 'LOG'", "set @CurrentBackupType = '" + backupType + "'");
        }

        /// <summary>
        /// Points the error-log table script at the maintenance database by rewriting its USE
        /// [master] line; string.Replace rewrites every occurrence.
        /// </summary>
        private string ErrorLogTableScript(string maintenanceDbName)
        {
            var result = FileContent("CreateErrorLogTable.sql");
            var replacement = "USE [" + maintenanceDbName.Replace("]", "]]") + "]";
            result = result.Replace("USE [master]", replacement);

            return result;
        }

        /// <summary>
        /// Rewrites USE [master] to the maintenance database and turns job creation off. Both
        /// replacements only take effect if the script text matches exactly, including the run of
        /// spaces in the CreateJobs line.
        /// </summary>
        private string MaintenanceSolutionScript(string maintenanceDbName)
        {
            var result = FileContent("MaintenanceSolution.sql");
            var replacement = "USE [" + maintenanceDbName.Replace("]", "]]") + "]";
            result = result.Replace("USE [master]", replacement);
            result = result.Replace("SET @CreateJobs          = 'Y'", "SET @CreateJobs          = 'N'"); // Keine Verwendung von Agentjobs bei SqlExpress Edition

            return result;
        }

        /// <summary>
        /// This and the following script getters return their embedded file as-is, with no database
        /// substitution.
        /// </summary>
        private string IndexOptimizingScript()
        {
            return FileContent("IndexOptimize.sql");
        }

        private string DbIntegrityCheckScript()
        {
            return FileContent("DatabaseIntegrityCheck.sql");
        }

        private string DbBackupScript()
        {
            return FileContent("DatabaseBackup.sql");
        }

        private string CommandExecuteScript()
        {
            return FileContent("CommandExecute.sql");
        }

        private string CommandLogScript()
        {
            return FileContent("CommandLog.sql");
        }

        /// <summary>
        /// Takes the first manifest resource whose name ends with fileName, so the namespace prefix
        /// of the embedded resource need not be known. A missing or unloadable resource is logged
        /// and raised as NotImplementedException, which aborts the calling operation.
        /// </summary>
        private string FileContent(string fileName)
        {
            var currentAssembly = Assembly.GetExecutingAssembly();
            var resourcePath = currentAssembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(fileName));

            if (string.IsNullOrWhiteSpace(resourcePath))
            {
                _log.Error(m => m("Ressource '{0}' konnte nicht gefunden werden...", fileName));
                throw new NotImplementedException();
            }

            var result = currentAssembly.GetManifestResourceStream(resourcePath);

            if (result == null)
            {
                _log.Error(m => m("Ressource '{0}' konnte nicht geladen werden...", fileName));
                throw new NotImplementedException();
            }

            // Reads the whole resource as text, with StreamReader detecting the encoding from a
            // byte-order mark and otherwise using UTF-8.
            return new StreamReader(result).ReadToEnd();
        }

        /// <summary>
        /// Switches this instance's SIMPLE-recovery user databases to FULL, then gives them and any
        /// databases flagged for a full backup on this host an immediate full backup, and finally
        /// clears those flags in the saved settings.
        /// </summary>
        private void PrepareDatabasesOnHostForMaintenance(string sqlConnectionStringWithSysAdminPriviledges, string maintenanceDb, IReadOnlyList<string> databases, List<SqlBackupInformation> backupInformations, string hostAndInstance)
        {
            // No databases on the instance means no recovery change and no immediate backup.
            if (!databases.Any())
            {
                return;
            }

            try
            {
                var parameters = new DynamicParameters();
                // System databases are excluded before the query; Dapper expands the array into an
                // IN list with one parameter per name.
                parameters.Add("databases", databases.Where(x => !x.IsDatabaseSystemDatabase()).ToArray());
                // Cast to int so it compares with the integer recovery_model column of
                // sys.databases.
                parameters.Add("recoveryModel", (int)RecoveryModel.Simple);

                var connectionStringBuilder = new SqlConnectionStringBuilder(sqlConnectionStringWithSysAdminPriviledges) { InitialCatalog = "master" };
                List<string> simpleRecoveryModelDatabases;
                using (var connection = new SqlConnection(connectionStringBuilder.ToString()))
                {
                    connection.Open();

                    // These are the databases currently in SIMPLE recovery; each is switched to
                    // FULL just below.
                    simpleRecoveryModelDatabases = connection.Query<string>("SELECT [name] FROM sys.databases where recovery_model = @recoveryModel AND [name] IN @databases", parameters, buffered: true).ToList();

                    foreach (var database in simpleRecoveryModelDatabases)
                    {
                        // After leaving SIMPLE, log backups need a full backup as their base,
                        // which is why these same databases are fully backed up below.
                        connection.Execute("ALTER DATABASE [" + database.Replace("]", "]]") + "] SET RECOVERY FULL;");
                    }
                }

                // Merges in the databases whose backup information for this host has
                // MakeFullBackup set, skipping duplicates. For example, switched [Sales] plus
                // flagged [sales, Crm] gives [Sales, Crm].
                simpleRecoveryModelDatabases = AddNewDatabases(simpleRecoveryModelDatabases, backupInformations.Where(x => x.MakeFullBackup && string.Equals(x.HostAndInstance, hostAndInstance, ComparisonType)).ToList());

                // Runs the full-backup path, including index maintenance and the integrity check,
                // for every collected database; BackupDatabases returns at once on an empty list.
                BackupDatabases(BackupParameter.Create(sqlConnectionStringWithSysAdminPriviledges, maintenanceDb, DatabaseBackupType.Full, simpleRecoveryModelDatabases));

                // Clears the flags so the immediate full backup happens once. This runs after
                // BackupDatabases returns, and that method handles the failure of a single
                // database internally rather than throwing.
                RemoveDatabasesFromImmediatFullBackup(simpleRecoveryModelDatabases, hostAndInstance);
            }
            catch (Exception ex)
            {
                // Any failure in this step is only logged, whether from the query, an ALTER or the
                // settings save, so the caller goes on with other instances.
                _log.Error(m => m(ex.Message), ex);
            }
        }

        /// <summary>
        /// Rebuilds the saved settings with every value copied unchanged except the backup
        /// informations, from which this host's entries for the given databases are dropped.
        /// Settings are re-read here rather than taken from the caller. Null or empty input skips
        /// the save entirely.
        /// </summary>
        internal void RemoveDatabasesFromImmediatFullBackup(List<string> databasesToSwitchRecoveryModel, string hostAndInstance)
        {
            if (databasesToSwitchRecoveryModel == null || !databasesToSwitchRecoveryModel.Any())
            {
                return;
            }

            var settings = _settingsManager.GetSettings();

            var newBackupInformations = RemoveDatabases(settings.BackupInformations.ToList(), databasesToSwitchRecoveryModel, hostAndInstance);

            var newSettings = SqlMaintenanceSettings.Create(
                                settings.BackupEnabled,
                                settings.FullBackupPattern,
                                settings.DifferentialBackupPattern,
                                settings.BackupLogPattern,
                                settings.Signalisation,
                                settings.DatabaseExceptions,
                                settings.CleanupTimeWeeks,
                                settings.CommandTimeout,
                                newBackupInformations);

            _settingsManager.SaveSettings(newSettings);
        }

        /// <summary>
        /// For each database name, removes the first entry matching both host and name
        /// case-insensitively; the passed list itself is modified and returned. With two entries
        /// for the same host and database, one of them remains; names without an entry are ignored.
        /// </summary>
        internal List<SqlBackupInformation> RemoveDatabases(List<SqlBackupInformation> backupInformations, List<string> databasesToSwitchRecoveryModel, string hostAndInstance)
        {
            foreach (var database in databasesToSwitchRecoveryModel)
            {
                var defaultInformation = backupInformations.FirstOrDefault(x => string.Equals(x.HostAndInstance, hostAndInstance, ComparisonType) && string.Equals(x.DatabaseName, database, ComparisonType));
                if (defaultInformation != null)
                {
                    backupInformations.Remove(defaultInformation);
                }
            }
            return backupInformations;
        }

        /// <summary>
        /// Appends every non-system database named in backupInformations that the list does not
        /// already hold and returns that same list. With null or empty backupInformations the input
        /// comes back unchanged, even when it is null. A null list is replaced by a new one only
        /// when backupInformations has entries.
        /// </summary>
        internal List<string> AddNewDatabases(List<string> databasesToSwitchRecoveryModel, List<SqlBackupInformation> backupInformations)
        {
            if (backupInformations == null || !backupInformations.Any())
            {
                return databasesToSwitchRecoveryModel;
            }

            if (databasesToSwitchRecoveryModel == null)
            {
                databasesToSwitchRecoveryModel = new List<string>();
            }

            foreach (var sqlBackupInformation in backupInformations.Where(x => !x.DatabaseName.IsDatabaseSystemDatabase()))
            {
                // The duplicate check ignores case, so an existing 'Sales' keeps 'SALES' from
                // being added again.
                if (databasesToSwitchRecoveryModel.FirstOrDefault(x => string.Equals(x, sqlBackupInformation.DatabaseName, ComparisonType)) == null)
                {
                    databasesToSwitchRecoveryModel.Add(sqlBackupInformation.DatabaseName);
                }
            }

            return databasesToSwitchRecoveryModel;
        }

        /// <summary>
        /// Runs one backup type for every database in backupParameter over a single connection to
        /// the maintenance database. For each database it runs maintenance by type: index
        /// maintenance and integrity check for Full, statistics maintenance and integrity check for
        /// Differential, none for TransactionLog. It then writes a start log entry, checks for VSS
        /// (Full and Differential only), backs up, verifies in msdb, writes an end log entry and
        /// sends the success mail. A failure of one database is reported and the loop continues
        /// with the next.
        /// </summary>
        public void BackupDatabases(BackupParameter backupParameter)
        {
            // An empty list returns before settings are read or a connection is opened.
            if (!backupParameter.Databases.Any())
            {
                return;
            }

            var settings = _settingsManager.GetSettings();
            var signalisation = settings.Signalisation;

            // Connects with the maintenance database as initial catalog, where
            // SetupMaintenanceDatabase installed the scripts; each target database is passed by
            // name to the extension calls.
            var connectionStringBuilder = new SqlConnectionStringBuilder(backupParameter.AdminConnectionString) { InitialCatalog = backupParameter.MaintenanceDatabase };

            using (var connection = new SqlConnection(connectionStringBuilder.ToString()))
            {
                try
                {
                    // If the server cannot be reached, no database is attempted. The failure is
                    // reported once under the maintenance database name, and the method returns
                    // without throwing.
                    connection.Open();
                }
                catch (Exception ex)
                {
                    var maintanenceDatabase = backupParameter.MaintenanceDatabase;

                    SendErrorEmail(backupParameter.BackupType, maintanenceDatabase, ex.Message, signalisation?.EmailForFailedBackups);
                    var olsLogMessage = "Backup fehlgeschlagen!\nFehler beim Herstellen der Verbindung zum Datenbank-Server!\nFehlermeldung: " + ex.Message;
                    SendInfoToOls(olsLogMessage, connection.DataSource, maintanenceDatabase);
                    _log.Error(m => m(olsLogMessage), ex);
                    return;
                }

                foreach (var database in backupParameter.Databases)
                {
                    // System databases only take part in Full runs, so in the switch below a
                    // Differential run only ever sees user databases.
                    if (database.IsDatabaseSystemDatabase() && backupParameter.BackupType != DatabaseBackupType.Full)
                    {
                        // keine Transaction Log/Diff Backups für Systemdatenbanken (vdo#54774)
                        continue;
                    }

                    try
                    {
                        switch (backupParameter.BackupType)
                        {
                            case DatabaseBackupType.Full:
                                _loggingHandler.CreateLogEntry(connection, new LogEntrySqlMaintenance
                                {
                                    DatabaseName = StringLeft(connection.DataSource + " " + database, 250),
                                    Message = "Start index optimization",
                                    Time = DateTime.Now,
                                    Type = LogTypeSqlMaintenance.Info
                                });

                                try
                                {
                                    // A failed index maintenance is only a warning; the integrity
                                    // check and the backup still run.
                                    connection.ExecuteIndexMaintenanceUsingOlaScripts(database, settings.CommandTimeout);
                                }
                                catch (Exception ex)
                                {
                                    _log.Warn(m => m("Index Optimierung fehlgeschlagen."), ex);
                                }

                                _loggingHandler.CreateLogEntry(connection, new LogEntrySqlMaintenance
                                {
                                    DatabaseName = StringLeft(connection.DataSource + " " + database, 250),
                                    Message = "Start database integrity check",
                                    Time = DateTime.Now,
                                    Type = LogTypeSqlMaintenance.Info
                                });
                                // Unlike index maintenance, an integrity-check exception is not
                                // caught here, so it skips this database's backup and goes to the
                                // error handling below.
                                connection.ExecuteDatabaseIntegrityCheckUsingOlaScripts(database, settings.CommandTimeout);

                                break;
                            case DatabaseBackupType.Differential:
                                if (!database.IsDatabaseSystemDatabase())
                                {
                                    _loggingHandler.CreateLogEntry(connection, new LogEntrySqlMaintenance
                                    {
                                        DatabaseName = StringLeft(connection.DataSource + " " + database, 250),
                                        Message = "Start index optimization",
                                        Time = DateTime.Now,
                                        Type = LogTypeSqlMaintenance.Info
                                    });

                                    try
                                    {
                                        // Differential runs do statistics maintenance instead of
                                        // full index maintenance, and a failure is again only a
                                        // warning.
                                        connection.ExecuteStatisticsMaintenanceUsingOlaScripts(database, settings.CommandTimeout);
                                    }
                                    catch (Exception ex)
                                    {
                                        _log.Warn(m => m("Index Optimierung fehlgeschlagen."), ex);
                                    }
                                }

                                _loggingHandler.CreateLogEntry(connection, new LogEntrySqlMaintenance
                                {
                                    DatabaseName = StringLeft(connection.DataSource + " " + database, 250),
                                    Message = "Start database integrity check",
                                    Time = DateTime.Now,
                                    Type = LogTypeSqlMaintenance.Info
                                });
                                connection.ExecuteDatabaseIntegrityCheckUsingOlaScripts(database, settings.CommandTimeout);
                                break;
                        }

                        _loggingHandler.CreateLogEntry(connection, new LogEntrySqlMaintenance
                        {
                            DatabaseName = StringLeft(connection.DataSource + " " + database, 250),
                            Message = "Start '" + backupParameter.BackupType + "' backup",
                            Time = DateTime.Now,
                            Type = LogTypeSqlMaintenance.Info
                        });

                        if (backupParameter.BackupType == DatabaseBackupType.Full ||
                            backupParameter.BackupType == DatabaseBackupType.Differential)
                        {
                            // Only Full and Differential check for a newer VSS backup; a positive
                            // result is reported and logged but does not stop the backup.
                            CheckBackupVssExist(backupParameter.AdminConnectionString, database, connection, backupParameter.BackupType);
                        }

                        // Computed from msdb history before the backup runs, so the backup about
                        // to be made is not yet counted.
                        var cleanupDate = GetCleanupDateByCleanupTimeSetting(settings.CleanupTimeWeeks, backupParameter.AdminConnectionString, database, backupParameter.BackupType);
                        // The start and end times bracket the backup so that CheckBackupIsMade can
                        // look for a matching msdb record in that window.
                        var startTime = DateTime.Now;
                        connection.ExecuteDatabaseBackupUsingOlaScripts(database, backupParameter.BackupType, backupParameter.BackupPath, cleanupDate, settings.CommandTimeout);
                        var endTime = DateTime.Now;
                        // Throws when no record is found, which routes into the catch below even
                        // though the backup call itself returned normally.
                        CheckBackupIsMade(backupParameter.AdminConnectionString, database, backupParameter.BackupType, startTime, endTime);

                        _loggingHandler.CreateLogEntry(connection, new LogEntrySqlMaintenance
                        {
                            DatabaseName = StringLeft(connection.DataSource + " " + database, 250),
                            Message = "Ende '" + backupParameter.BackupType + "' backup",
                            Time = DateTime.Now,
                            Type = LogTypeSqlMaintenance.Info
                        });

                        // Reached only after CheckBackupIsMade, which throws for any type other
                        // than Full, Differential or TransactionLog, so the success mail always
                        // covers one of those three.
                        SendSuccesfulleMail(backupParameter.BackupType, database, signalisation);                        
                    }
                    catch (Exception e)
                    {
                        // The mail and the OLS report swallow their own failures. The OLS message
                        // is prefixed with the backup type, e.g. 'Full: <error text>'.
                        SendErrorEmail(backupParameter.BackupType, database, e.Message, signalisation?.EmailForFailedBackups);
                        _loggingHandler.CreateLogEntry(connection, new LogEntrySqlMaintenance
                        {
                            DatabaseName = StringLeft(connection.DataSource + " " + database, 250),
                            Message = e.Message,
                            Time = DateTime.Now,
                            Type = LogTypeSqlMaintenance.Error
                        });
                        var message = backupParameter.BackupType + ": " + e.Message;

                        SendInfoToOls(message, connection.DataSource, database);
                        _log.Error(m => m("Fehler beim Erstellen des '{0}' Backups für die Datenbank '{1}' aufgetreten\n{2}", backupParameter.BackupType.ToString(), database, e.Message), e);
                    }
                }
            }

            // Runs once after a Differential run, whatever each database's outcome was. It is not
            // reached when opening the connection failed, because that path returns early.
            if (backupParameter.BackupType == DatabaseBackupType.Differential)
            {
                _loggingHandler.ShortenLog();
            }
        }

        /// <summary>
        /// Turns the cleanup setting into an hour count using msdb history. N is the setting, 3
        /// when it is 0, lowered by one for a Full run. The code takes the Nth newest non-copy-only
        /// full disk backup of the database, or the oldest one when fewer exist, and returns the
        /// hours since it finished, rounded up. Example: setting 0 becomes 3 and a Full run lowers
        /// it to 2; if the older of the two newest backups finished 49.5 hours ago, 50 is returned.
        /// </summary>
        private int GetCleanupDateByCleanupTimeSetting(int cleanupSetting, string connectionStringAdmin, string database, DatabaseBackupType backupParameterBackupType)
        {
            if (cleanupSetting == 0)
            {
                cleanupSetting = 3;
            }

            if (backupParameterBackupType == DatabaseBackupType.Full)
            {
                cleanupSetting--;
            }

            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionStringAdmin) { InitialCatalog = "msdb" };

            string connectionString = connectionStringBuilder.ConnectionString;

            var parametersFirst = new DynamicParameters();
            parametersFirst.Add("database", database);
            parametersFirst.Add("cleanupSetting", cleanupSetting);

            // In msdb, type 'D' is a full database backup and device_type 2 is disk. The inner TOP
            // takes the N newest by finish date, and the outer query picks the oldest of those.
            var query = "  select TOP 1  * FROM ( SELECT   TOP (@cleanupSetting) backup_finish_date ba" +
                                "\r\n                        FROM     backupset a" +
                                "\r\n                        JOIN backupmediafamily bmf on bmf.media_set_id = a.media_set_id " +
                                "\r\n                        where a.database_name = @database  and type = 'D' and a.is_copy_only= 'false'  and bmf.device_type = 2 " +
                                "\r\n                        ORDER BY backup_finish_date desc) as b order by ba asc";
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                //SQL Abfrage
                var backupDate = connection.QueryFirstOrDefault<DateTime?>(query, parametersFirst);

                // No history gives 1 for a Full run and 0 otherwise. A setting of 1 on a Full run
                // asks for TOP (0), finds no row and also returns 1.
                if (backupDate == null && backupParameterBackupType == DatabaseBackupType.Full)
                {
                    return 1;
                }
                if (backupDate == null)
                {
                    return 0;
                }

                var now = DateTime.Now;

                var cleanupHours = (now - backupDate.Value).TotalHours;
                var cleanupHoursRoundedUp = Math.Ceiling(cleanupHours);

                _log.Info(m => m("GetCleanupDateByCleanupTimeSetting Values => Database: {4}, Backupdate: {0}, Now: {1}, CleanupHours: {2}, CleanupHoursRoundedUp: {3}", backupDate.Value.ToString("O"), now.ToString("O"), cleanupHours.ToString("N"), cleanupHoursRoundedUp.ToString("N"), database));

                // Math.Ceiling already made the value whole, so the int cast loses no fraction.
                return (int)cleanupHoursRoundedUp;
            }
        }

        /// <summary>
        /// Only reports: when BackupVssExists is true an OLS message is sent and an error is
        /// logged, and the caller continues with the backup.
        /// </summary>
        private void CheckBackupVssExist(string adminConnectionString, string database, SqlConnection connection, DatabaseBackupType backupType)
        {
            if (!BackupVssExists(adminConnectionString, database))
            {
                return;
            }

            var message = "Vor der Datensicherung existiert bereits ein Backup, das via VSS erstellt wurde";
            var olsLogMessage = message;
            SendInfoToOls(olsLogMessage, connection.DataSource, database);
            _log.Error(m => m("Mögliches Problem beim Erstellen des '{0}' Backups für die Datenbank '{1}'\n{2}", backupType.ToString(), database, message));
        }

        /// <summary>
        /// Compares the newest non-copy-only full backup recorded with device_type 7 (virtual
        /// device) against the newest one with device_type 2 (disk). It returns false when no
        /// device-7 backup exists, true when one exists but no disk backup does, and otherwise true
        /// only if the device-7 backup is newer. Query errors are logged and give false.
        /// </summary>
        private bool BackupVssExists(string adminConnectionString, string database)
        {
            try
            {
                var connectionStringBuilder = new SqlConnectionStringBuilder(adminConnectionString) { InitialCatalog = "msdb" };

                using (var connection = new SqlConnection(connectionStringBuilder.ToString()))
                {
                    /* BEGIN Check differential backup exists */
                    var parameters = new DynamicParameters();
                    parameters.Add("database", database);
                    parameters.Add("type", 7);

                    // The same query text serves both lookups, each filtering type 'D' (full
                    // database backup); only @type, the device type, differs.
                    var query = @"select TOP 1 backup_finish_date
                FROM backupset
                JOIN backupmediafamily as f
                ON backupset.media_set_id = f.media_set_id
                where database_name = @database
                and is_copy_only = 0
                and device_type = @type and type = 'D'
                order by backup_finish_date desc 
                ";

                    var lastVssDifferential = connection.QueryFirstOrDefault<DateTime?>(query, parameters);

                    // DateTime.MinValue is treated the same as no row.
                    if (!lastVssDifferential.HasValue || lastVssDifferential == DateTime.MinValue)
                    {
                        return false;
                    }
                    /* END - Check differential backup exists */

                    /* BEGIN Check full backup exists */
                    parameters = new DynamicParameters();
                    parameters.Add("database", database);
                    parameters.Add("type", 2);

                    var lastVssComplete = connection.QueryFirstOrDefault<DateTime?>(query, parameters);

                    if (!lastVssComplete.HasValue || lastVssComplete == DateTime.MinValue)
                    {
                        return true;
                    }
                    /* END - Check full backup exists */

                    return lastVssDifferential > lastVssComplete;
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim Prüfen auf vorhandenes VSS Backup"), e);
            }

            return false;
        }

        /// <summary>
        /// Sends the message with this machine's host name, today's date without time and the two
        /// ids from _evsaNex. Any failure, including a null _evsaNex, is logged and swallowed, so
        /// reporting never interrupts a backup run.
        /// </summary>
        private void SendInfoToOls(string message, string dataSource, string database)
        {
            try
            {
                var databaseBackupInfo = new DatabaseBackupInfo
                {
                    MachineName = Dns.GetHostName(),
                    Date = DateTime.Now.Date,
                    Message = message,
                    DatabaseName = database,
                    HostAndInstance = dataSource,
                    SellezoId = _evsaNex.SellezoId,
                    OsaId = _evsaNex.OsaId
                };

                _onlineLicenseService.TransmitDatabaseBackupMessage(databaseBackupInfo);
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim Senden des Backup Fehlers an OLS."), e);
            }
        }

        /// <summary>
        /// Cuts data to at most length characters: with the callers' 250, a 260-character string
        /// keeps its first 250, and shorter strings are returned as they are.
        /// </summary>
        private string StringLeft(string data, int length)
        {
            if (data.Length <= length)
            {
                return data;
            }
            return data.Substring(0, length);
        }

        /// <summary>
        /// Confirms in msdb that a backup of the requested type finished for the database within
        /// the run's time window. If none is found, it collects diagnostic text and throws;
        /// BackupDatabases treats that as a failed backup of that database.
        /// </summary>
        private void CheckBackupIsMade(string adminConnectionString, string database, DatabaseBackupType backupType, DateTime startTime, DateTime endTime)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder(adminConnectionString) { InitialCatalog = "msdb" };
            string connectionString = connectionStringBuilder.ConnectionString;

            // msdb backupset type codes are d for full, i for differential and l for log; any
            // other enum value throws ArgumentOutOfRangeException before querying.
            var sqlBackupTypeParam = "d";
            switch (backupType)
            {
                case DatabaseBackupType.Full:
                    sqlBackupTypeParam = "d";
                    break;
                case DatabaseBackupType.Differential:
                    sqlBackupTypeParam = "i";
                    break;
                case DatabaseBackupType.TransactionLog:
                    sqlBackupTypeParam = "l";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(backupType), backupType, null);
            }

            /* BEGIN - Check for successful backup */
            using (var connection = new SqlConnection(connectionString))
            {
                // The WHERE on backupset columns narrows the LEFT JOIN, so only rows with a
                // matching backupset entry are counted, and the count is 0 when none match.
                const string sql = @"SELECT   count(*) as CountBackups
                        FROM      master.sys.databases db
                        LEFT OUTER JOIN backupset a ON a.database_name = db.name
                        where db.name =@database  and type = @sqlBackupType and backup_finish_date >= @startTime and backup_finish_date <=@endTime";

                int FuncQueryBackupset(string backupTypeParam)
                {
                    var firstP = new DynamicParameters();
                    firstP.Add("database", database);
                    // The window is widened by one minute on each side: a run from 10:00:30 to
                    // 10:05:10 accepts finish times from 09:59:30 to 10:06:10.
                    firstP.Add("startTime", startTime.AddMinutes(-1), DbType.DateTime);
                    firstP.Add("endTime", endTime.AddMinutes(1), DbType.DateTime);
                    firstP.Add("sqlBackupType", backupTypeParam);

                    return connection.Query<int>(sql, firstP).FirstOrDefault();
                }

                if (FuncQueryBackupset(sqlBackupTypeParam) > 0)
                {
                    return;
                }

                // As the log text states, a Differential run also counts as done when a full
                // backup is found in the same window.
                if (sqlBackupTypeParam == "i")
                {
                    _log.Warn(m => m("Kein Differentielles Backup gefunden, es wird geprüft ob stattdessen ein Vollbackup existiert."));
                    sqlBackupTypeParam = "d";

                    if (FuncQueryBackupset(sqlBackupTypeParam) > 0)
                    {
                        return;
                    }

                    _log.Warn(m => m("Kein Differentielles Backup und kein Fallback Vollbackup gefunden."));
                }

                // Reached only when nothing was found; the diagnostic script runs on this msdb
                // connection, and its text is appended to the exception message.
                var errorText = GetErrorText(connection, database, backupType);

                throw new Exception("The backup for '" + database + "' hasn't been created" + Environment.NewLine + errorText);
            }
            /* END -  Check for successful backup */
        }

        /// <summary>
        /// Maps the backup type to FULL, DIFF or LOG for the diagnostic script, with any other
        /// value keeping FULL. Returns the ErrorText column of the first row, or an empty string
        /// when there is no row or the column is null.
        /// </summary>
        private string GetErrorText(SqlConnection connection, string database, DatabaseBackupType backupType)
        {
            var sqlBackupType = "FULL";
            switch (backupType)
            {
                case DatabaseBackupType.Full:
                    sqlBackupType = "FULL";
                    break;
                case DatabaseBackupType.Differential:
                    sqlBackupType = "DIFF";
                    break;
                case DatabaseBackupType.TransactionLog:
                    sqlBackupType = "LOG";
                    break;
            }

            var checkBackupPossibleScript = CheckBackupPossibleScript(database, sqlBackupType);

            var errorInfo = connection.Query(checkBackupPossibleScript).FirstOrDefault();

            if (errorInfo == null || errorInfo.ErrorText == null)
            {
                return string.Empty;
            }

            return errorInfo.ErrorText;
        }

        /// <summary>
        /// Does nothing without a recipient. The text names the database and the kind of backup
        /// that failed; any other type, such as NotSpecified from PrepareHostAndDatabases, sends
        /// only the message. The customer ids are appended in every case, and send failures are
        /// logged, not thrown.
        /// </summary>
        private void SendErrorEmail(DatabaseBackupType backupType, string database, string errorMessage, string email)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(email))
                {
                    return;
                }

                var mailText = string.Empty;
                switch (backupType)
                {
                    case DatabaseBackupType.TransactionLog:
                        mailText = "Die Transaktionsprotokollsicherung der Datenbank '" + database + "' ist fehlgeschlagen mit folgender Fehlermeldung: " + Environment.NewLine + errorMessage + GetCustomerInformation();
                        break;

                    case DatabaseBackupType.Differential:
                        mailText = "Das differenzielle Backup der Datenbank '" + database + "' ist fehlgeschlagen mit folgender Fehlermeldung :" + Environment.NewLine + errorMessage + GetCustomerInformation();
                        break;

                    case DatabaseBackupType.Full:
                        mailText = "Das vollständige Backup der Datenbank '" + database + "' ist fehlgeschlagen mit folgender Fehlermeldung: " + Environment.NewLine + errorMessage + GetCustomerInformation();
                        break;

                    default:
                        mailText = errorMessage + GetCustomerInformation();
                        break;
                }

                var mailClient = new MailClient();
                mailClient.SendMail(email, "Backup fehlgeschlagen", mailText);
            }
            catch (Exception ex)
            {
                _log.Error(m => m("Fehler beim Versenden der Fehler-eMail beim Datenbankbackup"), ex);
            }
        }

        /// <summary>
        /// Sends a success mail only when a recipient is configured and the flag for this backup
        /// type is set. A null signalisation yields a null receiver and returns early, so the flag
        /// checks below only run with a non-null signalisation.
        /// </summary>
        private void SendSuccesfulleMail(DatabaseBackupType backupType, string database, SqlMaintenanceSignalisation signalisation)
        {
            var receiver = signalisation?.EmailForSuccessfulBackups;

            try
            {
                if (string.IsNullOrWhiteSpace(receiver))
                {
                    return;
                }

                var mailText = string.Empty;

                if (!signalisation.SendEmailWhenDiffBackupSuccessful &&
                    backupType == DatabaseBackupType.Differential)
                {
                    return;
                }

                if (!signalisation.SendEmailWhenFullBackupSuccessful &&
                    backupType == DatabaseBackupType.Full)
                {
                    return;
                }

                if (!signalisation.SendEmailWhenLogBackupSuccessful &&
                    backupType == DatabaseBackupType.TransactionLog)
                {
                    return;
                }

                switch (backupType)
                {
                    case DatabaseBackupType.Differential:
                        mailText = "Das differenzielle Backup der Datenbank '" + database + "' wurde erfolgreich um " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + " durchgeführt.";
                        mailText += GetCustomerInformation();
                        break;

                    case DatabaseBackupType.Full:
                        mailText = "Das vollständige Backup der Datenbank '" + database + "' wurde erfolgreich um " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + " durchgeführt.";
                        mailText += GetCustomerInformation();
                        break;

                    case DatabaseBackupType.TransactionLog:
                        mailText = "Die Transaktionsprotokollsicherung der Datenbank '" + database + "' wurde erfolgreich um " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + " durchgeführt.";
                        mailText += GetCustomerInformation();
                        break;
                }

                var mailClient = new MailClient();
                mailClient.SendMail(receiver, "Backup erfolgreich", mailText);
            }
            catch (Exception ex)
            {
                _log.Error(m => m("Fehler beim Versenden der Erfolgreich-eMail beim Datenbankbackup"), ex);
            }
        }

        /// <summary>
        /// Empty when no _evsaNex is available; otherwise two line breaks followed by the OSA-ID
        /// and the second id, separated by another line break.
        /// </summary>
        private string GetCustomerInformation()
        {
            if (_evsaNex == null)
            {
                return string.Empty;
            }

            return Environment.NewLine + Environment.NewLine + string.Format("OSA-ID: {0} {1} SELLEZO-ID: {2}", _evsaNex.OsaId, Environment.NewLine, _evsaNex.SellezoId);
        }
    }
}
