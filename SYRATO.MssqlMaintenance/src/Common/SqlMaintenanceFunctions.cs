/*
 * Reads maintenance and backup state of SQL Server databases and can switch a database to the
 * simple recovery model and shrink its log. Connection strings come from
 * _serverAndDatabaseCollector; each query opens its own short-lived SqlConnection, mostly
 * retargeted through SqlConnectionStringBuilder to master, msdb or the database itself.
 * GetSqlMaintenanceInfos walks every database of every instance and hands the result to
 * _onlineLicenseService. GetServerBackupReadyInfos looks only at four application connections and
 * summarises their DBCC, recovery model and backup dates. The public entry points other than
 * SwitchRecoveryModelToSimple catch and log errors instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using SYRATO.MssqlMaintenance.Enums;
using SYRATO.MssqlMaintenance.Extensions;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_;

namespace SYRATO.MssqlMaintenance.Common
{
    /// <summary>
    /// Holds no mutable state of its own, so calls do not depend on each other's order; every
    /// method reads fresh data from the server through the injected collector.
    /// </summary>
    public class SqlMaintenanceFunctions : ISqlMaintenanceFunctions
    {
        private readonly IServerAndDatabaseCollector _serverAndDatabaseCollector;

        private readonly IOnlineLicenseServiceSellezo _onlineLicenseService;
        private readonly IEvsaNex _evsaNex;
        private readonly ISqlMaintenanceSettingsManager _settingsManager;
        private readonly ISqlMaintenanceSettingsMapper _maintenanceSettingsMapper;

        /// <summary>
        /// Error messages are built lazily through the callback overload, so the text is only
        /// formatted when error logging is enabled.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger<SqlMaintenanceFunctions>();

        /// <summary>
        /// Stores the injected collaborators without null checks; a missing dependency only
        /// surfaces as a NullReferenceException when a method first uses it.
        /// </summary>
        public SqlMaintenanceFunctions(IServerAndDatabaseCollector serverAndDatabaseCollector,
            IOnlineLicenseServiceSellezo onlineLicenseService,
            IEvsaNex evsaNex,
            ISqlMaintenanceSettingsManager settingsManager,
            ISqlMaintenanceSettingsMapper maintenanceSettingsMapper)
        {
            _serverAndDatabaseCollector = serverAndDatabaseCollector;
            _onlineLicenseService = onlineLicenseService;
            _evsaNex = evsaNex;
            _settingsManager = settingsManager;
            _maintenanceSettingsMapper = maintenanceSettingsMapper;
        }

        /// <summary>
        /// Switches a database from the full to the simple recovery model and then shrinks its log
        /// file; throws instead of logging when the database is not in full recovery.
        /// </summary>
        public void SwitchRecoveryModelToSimple(SqlDatabaseInformation sqlDatabaseInformation)
        {
            if (sqlDatabaseInformation == null)
                throw new ArgumentNullException(nameof(sqlDatabaseInformation));

            // First throws InvalidOperationException when no defined instance matches; the
            // comparison is ordinal, so HostAndInstance must match exactly, including case.
            var sqlInstance = _serverAndDatabaseCollector.GetAllDefinedDatabaseConnectionsWithoutExceptions().First(x => string.Equals(x.HostAndInstance, sqlDatabaseInformation.HostAndInstance));

            var builder = new SqlConnectionStringBuilder(sqlInstance.SysAdminConnectionToHost);
            // ALTER DATABASE and the sys.databases lookup run from master so the target database
            // is not the connection's current database.
            builder.InitialCatalog = "master";

            using (var con = new SqlConnection(builder.ToString()))
            {
                var parameter = new DynamicParameters();
                parameter.Add("database", sqlDatabaseInformation.DatabaseName);

                // The database name goes in as a parameter here, while the ALTER statement below
                // must splice it into the text because identifiers cannot be parameterised.
                var query = "SELECT recovery_model as RecoveryModel FROM sys.databases where [name] = @database";

                var recoveryModels = con.Query<int>(query, parameter).ToList();

                // recovery_model 1 is FULL in sys.databases; an empty result gives FirstOrDefault
                // 0, so an unknown database name is rejected with the same exception.
                if(recoveryModels.FirstOrDefault() != 1)
                    throw new ArgumentException("Wiederherstellungsmodel der Datenbank steht nicht auf 'Vollständig'.");

                //ÄNDERN ZU SIMPLE
                var query2 = "ALTER DATABASE [" + sqlDatabaseInformation.DatabaseName?.Replace("]", "]]") + "] SET RECOVERY SIMPLE;";

                // The name was bracket-quoted with each ']' doubled, so a name such as a]b becomes
                // [a]]b] and stays one identifier.
                con.Execute(query2);
            }

            // Runs after the first connection is disposed and opens its own connection, so the
            // shrink only happens once the recovery model change has been executed.
            ShrinkLogFile(sqlInstance.SysAdminConnectionToHost, sqlDatabaseInformation.DatabaseName);
        }

        /// <summary>
        /// Shrinks the first log file of the database to a 1 MB target; does nothing when no log
        /// file is found.
        /// </summary>
        private void ShrinkLogFile(string connectionString, string databaseName)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            // DBCC SHRINKFILE acts on files of the current database, so the connection must point
            // at the database itself rather than master.
            builder.InitialCatalog = databaseName;

            using (var con = new SqlConnection(builder.ToString()))
            {
                var parameter = new DynamicParameters();
                parameter.Add("database", databaseName);

                // Joins sys.master_files to sys.databases by database_id and keeps only files
                // whose type_desc is LOG.
                var query = @" select sys.master_files.name from sys.master_files, sys.databases 
                    where sys.master_files.database_id=sys.databases.database_id and sys.databases.name =@database and type_desc = 'LOG' ";

                var logFilename = con.Query<string>(query, parameter).FirstOrDefault();

                // A blank or missing name means there is no log file to shrink, so the method
                // leaves before issuing DBCC.
                if (string.IsNullOrWhiteSpace(logFilename))
                { 
                    return;
                }

                // The logical file name is passed as a parameter; the second argument, 1, is the
                // target size in megabytes.
                query = $"DBCC SHRINKFILE(@logFilename, 1)";

                parameter = new DynamicParameters();
                parameter.Add("logFilename", logFilename);

                // Shrinking can take long on large logs, so the command timeout is raised to 3600
                // seconds instead of the default.
                con.Execute(query, parameter, commandTimeout: 3600);
            }
        }

        /// <summary>
        /// Collects backup information for all databases and transmits it; any failure, whether in
        /// collection or transmission, is only logged and nothing is rethrown.
        /// </summary>
        public void SendSqlDatabaseBackupInformationsToOls()
        {
            try
            {
                var dbInformations = GetSqlMaintenanceInfos();

                _onlineLicenseService.TransmitDatabaseBackupInformations(dbInformations);
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim Senden der Backupinformationen ans OLS."), e);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when collection fails, so callers must handle a null
        /// result.
        /// </summary>
        public SqlUpdateReadyDto CheckDatabasesUpdateReady()
        {
            try
            { 
                return GetServerBackupReadyInfos();
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim prüfen der Backupinformationen."), e);
                return null;
            }
        }

        /// <summary>
        /// Builds one DTO holding the _evsaNex identifiers, the mapped maintenance settings and one
        /// backup entry per database of each instance that has a non-blank admin connection string.
        /// </summary>
        internal SqlMaintenanceInformationsDto GetSqlMaintenanceInfos()
        {
            var informations = new SqlMaintenanceInformationsDto
            {
                OsaId = _evsaNex.OsaId,
                SellezoId = _evsaNex.SellezoId,
                MaintenanceSettings = _maintenanceSettingsMapper.MapSettingsToDto(_settingsManager.GetSettings())
            };

            var databaseBackupInformations = new List<SqlDatabaseBackupInformationDto>();

            // Instances without an admin connection string are skipped because every later query
            // connects through that string.
            var instances = _serverAndDatabaseCollector.GetAllDefinedDatabaseConnectionsWithoutExceptions().Where(x => !string.IsNullOrWhiteSpace(x.SysAdminConnectionToHost));

            foreach (var instance in instances)
            {
                foreach (var database in instance.Databases)
                {
                    // GetSqlBackupInformation catches its own errors, so one unreachable database
                    // yields a partly filled entry instead of aborting the loop.
                    databaseBackupInformations.Add(GetSqlBackupInformation(instance.Hostname, instance.Instance, database, instance.SysAdminConnectionToHost));
                }
            }

            informations.DatabaseBackupInformations = databaseBackupInformations;
            return informations;
        }

        /// <summary>
        /// Builds the readiness summary for four application databases, each found by its
        /// ApplicationId among the default connections.
        /// </summary>
        private SqlUpdateReadyDto GetServerBackupReadyInfos()
        {
            var informations = new SqlUpdateReadyDto
            {
                OsaId = _evsaNex.OsaId,
                SellezoId = _evsaNex.SellezoId,
                DatabaseBackupUpdateReadyInformations = new List<SqlDatabaseBackupUpdateReadyInformationDto>()
            };

            // The list is enumerated four times below, once per FirstOrDefault lookup.
            var connectionsInfos = _serverAndDatabaseCollector.GetAllDefinedDefaultSyratoDatabaseConnections();

            // FirstOrDefault keeps only the first connection per ApplicationId; an application
            // without a connection is simply left out of the result.
            var esp = connectionsInfos.FirstOrDefault(x => x.ApplicationId == 9000);
            var cis = connectionsInfos.FirstOrDefault(x => x.ApplicationId == 156000);
            var dm = connectionsInfos.FirstOrDefault(x => x.ApplicationId == 195001);
            var taGen = connectionsInfos.FirstOrDefault(x => x.ApplicationId == 184000);

            // The same steps repeat for each application: take the database name from the
            // connection string's InitialCatalog, collect the backup data, then stamp name and
            // ApplicationId as DatabaseType onto the DTO.
            if (esp != null)
            {
                var databaseName = new SqlConnectionStringBuilder(esp.ConnectionString).InitialCatalog;
                // GetCoreBackupInformations returns an empty DTO on failure, so an entry is still
                // added and labelled for every application that has a connection.
                var espBackupInformations = GetCoreBackupInformations(esp.ConnectionString, databaseName);
                espBackupInformations.DatabaseName = databaseName;
                espBackupInformations.DatabaseType = 9000;
                informations.DatabaseBackupUpdateReadyInformations.Add(espBackupInformations);
            }

            if (cis != null)
            {
                var databaseName = new SqlConnectionStringBuilder(cis.ConnectionString).InitialCatalog;
                var cisBackupInformations = GetCoreBackupInformations(cis.ConnectionString, databaseName);
                cisBackupInformations.DatabaseName = databaseName;
                cisBackupInformations.DatabaseType = 156000;
                informations.DatabaseBackupUpdateReadyInformations.Add(cisBackupInformations);
            }

            if (dm != null)
            {
                var databaseName = new SqlConnectionStringBuilder(dm.ConnectionString).InitialCatalog;
                var dmBackupInformations = GetCoreBackupInformations(dm.ConnectionString, databaseName);
                dmBackupInformations.DatabaseName = databaseName;
                dmBackupInformations.DatabaseType = 195001;
                informations.DatabaseBackupUpdateReadyInformations.Add(dmBackupInformations);
            }

            if (taGen != null)
            {
                var databaseName = new SqlConnectionStringBuilder(taGen.ConnectionString).InitialCatalog;
                var taGenBackupInformations = GetCoreBackupInformations(taGen.ConnectionString, databaseName);
                taGenBackupInformations.DatabaseName = databaseName;
                taGenBackupInformations.DatabaseType = 184000;
                informations.DatabaseBackupUpdateReadyInformations.Add(taGenBackupInformations);
            }

            return informations;
        }

        /// <summary>
        /// Fills one backup DTO for a database; host, instance and name are set before the try, so
        /// even a failing database yields an entry carrying them.
        /// </summary>
        internal SqlDatabaseBackupInformationDto GetSqlBackupInformation(string hostname, string instance, string databaseName, string connectionStringAdmin)
        {
            var databaseBackupInformation = new SqlDatabaseBackupInformationDto
            {
                DatabaseName = databaseName,
                Hostname = hostname,
                Instance = instance
            };
            
            try
            {
                var builder = new SqlConnectionStringBuilder(connectionStringAdmin);
                // The file size queries read sys.database_files, which describes the current
                // database, so the catalog is switched to the target database.
                builder.InitialCatalog = databaseName;

                using (var syratoCon = new SqlConnection(builder.ToString()))
                {
					// size is counted in 8 KB pages, so dividing by 128.0 gives megabytes; type 0
					// selects data files and QueryFirst takes only the first such file.
					string queryGetDataFileSize = "SELECT cast (size/128.0 as int) AS CurrentSizeMB FROM sys. database_files where type =0";
                    // QueryFirst throws when no row comes back, which jumps to the outer catch and
                    // leaves the remaining fields unset.
                    databaseBackupInformation.DatabaseSize = syratoCon.QueryFirst<int>(queryGetDataFileSize);
                    
                    // Type 1 selects the log file; FILEPROPERTY SpaceUsed is also in pages and is
                    // converted to megabytes the same way.
                    queryGetDataFileSize = "SELECT cast (size/128.0 as int) AS CurrentSizeMB, cast( CAST(FILEPROPERTY(name, 'SpaceUsed') AS INT)/128.0 as int) as SpaceUsedMb FROM sys. database_files where  type = 1";
                    var resultLogFileSize = syratoCon.QueryFirst(queryGetDataFileSize);
                    if(resultLogFileSize != null)
                    {
                        databaseBackupInformation.ProtocolFileSize = resultLogFileSize.CurrentSizeMB;
                        databaseBackupInformation.ProtocolFileSizeUsed = resultLogFileSize.SpaceUsedMb;
                    }


                    // A failure of the DBCC query is logged on its own so the recovery model and
                    // backup history are still collected.
                    string lastKownGoodQuery = GetSqlDbccLastKnownGood();
                    try
                    {
                        // The DBCC value arrives as text from the temporary table and is converted
                        // to DateTime by Dapper.
                        databaseBackupInformation.LastDateCheckDb = syratoCon.QueryFirst<DateTime>(lastKownGoodQuery);
                    }
                    catch (Exception e)
                    {
                        _log.Error(m => m("Fehler beim Bestimmen von LastDbcc:\n" + e.Message), e);
                    }

                    // Recovery model and backup history open their own connections from the admin
                    // string rather than reusing syratoCon.
                    databaseBackupInformation.RecoveryModel = GetRecoveryModel(connectionStringAdmin, databaseName);

                    databaseBackupInformation.LastBackupInformations = GetLastBackupInformation(connectionStringAdmin, databaseName);
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim Bestimmen der Datenbankinformationen:\n" + e.Message), e);
            }

            // Returns the DTO in every case; fields whose step failed keep their default values.
            return databaseBackupInformation;
        }

        /// <summary>
        /// Gathers the last DBCC check, recovery model, newest full, differential, log and
        /// virtual-device backup for one application database; on failure returns an empty DTO.
        /// </summary>
        private SqlDatabaseBackupUpdateReadyInformationDto GetCoreBackupInformations(string connectionString, string databaseName)
        {
            try
            {
                // The application's connection string is used unchanged, so the DBCC batch runs in
                // the database named by its InitialCatalog.
                using (var con = new SqlConnection(connectionString))
                {
                    // Ermittlung ob die letzte Prüfung hinreichend aktuell ist

                    var coreInformation = new SqlDatabaseBackupUpdateReadyInformationDto();

                    string lastKownGoodQuery = GetSqlDbccLastKnownGood();
                    try
                    {
                        coreInformation.LastDbcc = con.QueryFirst<DateTime?>(lastKownGoodQuery);
                    }
                    catch (Exception e)
                    {
                        // Any failure of the DBCC batch is recorded as missing permission,
                        // whatever its actual cause.
                        coreInformation.DbccNoPermission = true;
                        // ignore
                        _log.Error(m => m("Fehler beim Bestimmen von LastDbcc:\n" + e.Message), e);
                    }

                    try
                    {
                        coreInformation.RecoveryModel = GetRecoveryModel(connectionString, databaseName);
                    }
                    catch (Exception e)
                    {
                        _log.Error(m => m("Fehler beim Bestimmen von RecoveryModel:\n" + e.Message), e);
                    }

                    // Ermittlung ob ein Sicherung hinreichend aktuell ist
                    var fullBackup = GetLastBackupDateForTypeAndCopy(DatabaseBackupType.Full, connectionString, databaseName, false);
                    // The regular and the copy-only variants are fetched separately so the newer
                    // of the two can be chosen below.
                    var fullBackupCopyOnly = GetLastBackupDateForTypeAndCopy(DatabaseBackupType.Full, connectionString, databaseName, true);
                    // A lifted comparison with a null Date is false, so the copy-only result wins
                    // whenever the regular date is null; a regular date wins only when it is
                    // later, for example any real date against a null copy-only date, which counts
                    // as DateTime.MinValue.
                    coreInformation.LastFullBackup = (fullBackup.Date > (fullBackupCopyOnly.Date ?? DateTime.MinValue) ? fullBackup : fullBackupCopyOnly);
                    // With neither kind of backup found the date stays null, and CopyOnly is
                    // cleared so it does not claim a copy-only backup exists.
                    if (coreInformation.LastFullBackup.Date == null)
                        coreInformation.LastFullBackup.CopyOnly = null;

                    // Ermittlung ob ein Sicherungsdifferential hinreichend aktuell ist.
                    var diffBackup = GetLastBackupDateForTypeAndCopy(DatabaseBackupType.Differential, connectionString, databaseName, false);
                    var diffBackupCopyOnly = GetLastBackupDateForTypeAndCopy(DatabaseBackupType.Differential, connectionString, databaseName, true);
                    // Same choice as for full backups: the copy-only result is taken when the
                    // regular date is null or not later.
                    coreInformation.LastDiffBackup = (diffBackup.Date > (diffBackupCopyOnly.Date ?? DateTime.MinValue) ? diffBackup : diffBackupCopyOnly);
                    if (coreInformation.LastDiffBackup.Date == null)
                        coreInformation.LastDiffBackup.CopyOnly = null;

                    // Ermittlung ob die Transaktionssicherung hinreichend aktuell ist
                    var transactionBackup = GetLastBackupDateForTypeAndCopy(DatabaseBackupType.TransactionLog, connectionString, databaseName, false);
                    // A missing log backup is reported as DateTime.MinValue rather than null,
                    // unlike the full and differential results.
                    if(transactionBackup.Date == null)
                        transactionBackup.Date = DateTime.MinValue;

                    coreInformation.LastTransactionBackup = transactionBackup;

                    // LastVss is only assigned when a matching backup exists, so it otherwise
                    // keeps the DTO's default.
                    var vssLastRun = BackupVssLastRun(connectionString, databaseName);
                    if (vssLastRun.HasValue)
                        coreInformation.LastVss = vssLastRun;

                    return coreInformation;
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim Bestimmen der Datenbankinformationen:\n" + e.Message), e);
                // The empty DTO carries no name or type; the caller fills those in after this
                // returns.
                return new SqlDatabaseBackupUpdateReadyInformationDto();
            }

          
        }

        /// <summary>
        /// Returns five entries in fixed order: full, differential and log, then copy-only full and
        /// copy-only differential.
        /// </summary>
        private List<SqlLastBackupInformationDto> GetLastBackupInformation(string connectionStringAdmin, string databaseName)
        {
            return new List<SqlLastBackupInformationDto>
            {
                GetLastBackupDateForType(DatabaseBackupType.Full, connectionStringAdmin, databaseName, false),
                GetLastBackupDateForType(DatabaseBackupType.Differential, connectionStringAdmin, databaseName, false),
                GetLastBackupDateForType(DatabaseBackupType.TransactionLog, connectionStringAdmin, databaseName, false),
                GetLastBackupDateForType(DatabaseBackupType.Full, connectionStringAdmin, databaseName, true),
                GetLastBackupDateForType(DatabaseBackupType.Differential, connectionStringAdmin, databaseName, true)
            };
        }

        /// <summary>
        /// Looks up the newest backup finish date in msdb for one backup type and copy-only flag,
        /// labelling the result with a German type name.
        /// </summary>
        private SqlLastBackupInformationDto GetLastBackupDateForType(DatabaseBackupType backupType, string connectionStringAdmin, string databaseName, bool copyOnly)
        {
            var backupInformation = new SqlLastBackupInformationDto();

            // Backup history lives in msdb, so the catalog is switched there while the admin
            // credentials stay the same.
            var params1 = new SqlConnectionStringBuilder(connectionStringAdmin) { InitialCatalog = "msdb" }.ConnectionString;
            string backupSearchType = null;
            var copyOnlyInt = 0;
            switch (backupType)
            {
                // NotSpecified yields null, which the caller would place into its list as a null
                // entry.
                case DatabaseBackupType.NotSpecified:
                    return null;
                case DatabaseBackupType.Full:
                    // "d", "i" and "l" are the backupset type codes for full, differential and log
                    // backups.
                    backupSearchType = "d";
                    backupInformation.Type = "Voll";
                    if (copyOnly)
                        backupInformation.Type += "_Kopie";
                    copyOnlyInt = copyOnly ? 1 : 0;
                    break;
                case DatabaseBackupType.Differential:
                    backupSearchType = "i";
                    backupInformation.Type = "Differenziell";
                    copyOnlyInt = copyOnly ? 1 : 0;
                    if (copyOnly)
                        backupInformation.Type += "_Kopie";
                    break;
                // For log backups copyOnly is ignored: copyOnlyInt stays 0 and no "_Kopie" suffix
                // is added.
                case DatabaseBackupType.TransactionLog:
                    backupSearchType = "l";
                    backupInformation.Type = "Transaktion";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(backupType), backupType, null);
            }

            var param2 = new DynamicParameters();
            param2.Add("database", databaseName);
            param2.Add("sqlBackupType", backupSearchType);
            param2.Add("isCopyOnly", copyOnlyInt);

            // The backupset filters in the WHERE clause drop databases without matching backups,
            // so no row comes back when none exist.
            var querySql = @"SELECT   TOP 1 backup_finish_date
                        FROM      master.sys.databases db
                        LEFT OUTER JOIN backupset a ON a.database_name = db.name
                        where db.name =@database  and type = @sqlBackupType and a.is_copy_only=@isCopyOnly 
                        ORDER BY backup_finish_date desc";

            using (var con = new SqlConnection(params1))
            {
                // Queried as non-nullable DateTime, so no matching row gives DateTime.MinValue
                // instead of null.
                var date = con.QueryFirstOrDefault<DateTime>(querySql, param2);
                backupInformation.Date = date;
            }

            return backupInformation;
        }

        /// <summary>
        /// Same lookup as GetLastBackupDateForType, but returns a nullable date and a CopyOnly flag
        /// instead of a suffixed label.
        /// </summary>
        private SqlLastBackupAndCopyInformationDto GetLastBackupDateForTypeAndCopy(DatabaseBackupType backupType, string connectionStringAdmin, string databaseName, bool copyOnly)
        {
            var backupInformation = new SqlLastBackupAndCopyInformationDto();

            var params1 = new SqlConnectionStringBuilder(connectionStringAdmin) {InitialCatalog = "msdb"}.ConnectionString;
            string backupSearchType = null;
            switch (backupType)
            {
                case DatabaseBackupType.NotSpecified:
                    return null;
                case DatabaseBackupType.Full:
                    backupSearchType = "d";
                    backupInformation.Type = "Voll";
                    // CopyOnly is set only for full and differential backups; for log backups it
                    // keeps the DTO's default.
                    backupInformation.CopyOnly = copyOnly;
                    break;
                case DatabaseBackupType.Differential:
                    backupSearchType = "i";
                    backupInformation.Type = "Differenziell";
                    backupInformation.CopyOnly = copyOnly;
                    break;
                case DatabaseBackupType.TransactionLog:
                    backupSearchType = "l";
                    backupInformation.Type = "Transaktion";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(backupType), backupType, null);
            }

            var querySql = @"SELECT   TOP 1 backup_finish_date
                        FROM      master.sys.databases db
                        LEFT OUTER JOIN backupset a ON a.database_name = db.name
                        where db.name =@database  and type = @sqlBackupType and a.is_copy_only=@isCopyOnly 
                        ORDER BY backup_finish_date desc";

            var param2 = new DynamicParameters();
            param2.Add("database", databaseName);
            param2.Add("sqlBackupType", backupSearchType);
            // Unlike GetLastBackupDateForType, the copy-only flag is passed on for log backups as
            // well.
            param2.Add("isCopyOnly", copyOnly ? 1 : 0);

            using (var con = new SqlConnection(params1))
            {
                // Nullable result type, so no matching backup gives null, which
                // GetCoreBackupInformations relies on when choosing between regular and copy-only.
                var date = con.QueryFirstOrDefault<DateTime?>(querySql, param2);
                backupInformation.Date = date;
            }

            return backupInformation;
        }

        /// <summary>
        /// Returns the finish date of the newest non-copy-only full backup written to device type
        /// 7, or null when none exists or the query fails.
        /// </summary>
        private DateTime? BackupVssLastRun(string adminConnectionString, string database)
        {
            try
            {
                var queryBuilder = new SqlConnectionStringBuilder(adminConnectionString);
                // The admin string is retargeted to msdb, where backupset and backupmediafamily
                // live.
                queryBuilder.InitialCatalog = "msdb";
                using (var con = new SqlConnection(queryBuilder.ToString()))
                {
                    var param = new DynamicParameters();
                    param.Add("database", database);
                    // device_type 7 is the msdb code for a virtual device; the join to
                    // backupmediafamily is what exposes that column per backup.
                    param.Add("type", 7);

                    var query = @"select TOP 1 backup_finish_date
                    FROM backupset
                    JOIN backupmediafamily as f
                    ON backupset.media_set_id = f.media_set_id
                    where database_name = @database
                    and is_copy_only = 0
                    and device_type = @type and type = 'D'
                    order by backup_finish_date desc 
                    ";

                    var dat = con.QueryFirstOrDefault<DateTime?>(query, param);
                    return dat;
                }

            }
            catch (Exception e)
            {
                // Errors are logged and turned into null, so GetCoreBackupInformations treats a
                // failed lookup like a missing backup.
                _log.Error(m => m("Fehler beim Prüfen auf vorhandenes VSS Backup"), e);
                return null;
            }
        }

        /// <summary>
        /// Maps the integer recovery model returned by DbConnectionsWithAdditionalInfo to a German
        /// label.
        /// </summary>
        private string GetRecoveryModel(string connectionStringAdmin, string databaseName)
        {
            var recoveryMode = new DbConnectionsWithAdditionalInfo(connectionStringAdmin, string.Empty, string.Empty, string.Empty, string.Empty, 
                databaseName, 
                true, false, 0, true, true).GetRecoveryModel();

            // 1, 2 and 3 are the sys.databases codes for full, bulk-logged and simple; any other
            // value, including a failed lookup's result, becomes "Unbekannt".
            switch (recoveryMode)
            {
                case 1:
                    return "Voll";
                case 2:
                    return "Massen";
                case 3:
                    return "Einfach";
                default:
                    return "Unbekannt";
            }
        }

        /// <summary>
        /// Returns a T-SQL batch that reads the last successful DBCC CHECKDB date of the
        /// connection's current database.
        /// </summary>
        private string GetSqlDbccLastKnownGood()
        {
            // DBCC DBINFO output can only be filtered after capturing it, so it is inserted into a
            // temporary table, the dbi_dbccLastKnownGood row is selected and the table is dropped
            // in the same batch.
            var checkSql = @"CREATE TABLE #DBCCs
                    (ID           INT IDENTITY(1, 1) PRIMARY KEY,
                     ParentObject VARCHAR(255),
                    Object       VARCHAR(255),
                    Field        VARCHAR(255),
                    Value        VARCHAR(255)
                    );
                    INSERT INTO #DBCCs
                    (ParentObject,
                     Object,
                     Field,
                     Value
                    )
                    EXEC ('DBCC DBInfo() With TableResults, NO_INFOMSGS');
                    SELECT Value AS [Last DBCC]
                    FROM #DBCCs             
                    WHERE Field = 'dbi_dbccLastKnownGood';
                    DROP TABLE #DBCCs;";

            return checkSql;
        }
    }
}
