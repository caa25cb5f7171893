/*
 * Loads and stores the maintenance settings as one JSON string through the query and command
 * processors, and adds single database exceptions to them. Reading falls back to defaults with
 * backup disabled when nothing is stored or the JSON cannot be read. Saving logs failures instead
 * of throwing. Adding an exception is a read-modify-write: the current settings are read, a copy
 * with the new exception is built, and it is saved only when the database was not already listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.MssqlMaintenance.Extensions;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using Newtonsoft.Json;
using ConnectionInfo = SYRATO.ConnectionInfoServiceShared.DataContracts.ConnectionInfo;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlMaintenanceSettingsManager : ISqlMaintenanceSettingsManager
    {
       private readonly ICommandProcessor _commandProcessor;
        private readonly IQueryProcessor _queryProcessor;
        private readonly ILog _log = LogManager.GetLogger<SqlMaintenanceSettingsManager>();

        public SqlMaintenanceSettingsManager(ICommandProcessor commandProcessor, IQueryProcessor queryProcessor, ISqlMaintenanceSettingsExceptionsConverter sqlMaintenanceSettingsExceptionsConverter)
        {
            _commandProcessor = commandProcessor;
            _queryProcessor = queryProcessor;
        }

        /// <summary>
        /// Missing members in the stored JSON take their default values because of
        /// DefaultValueHandling.Populate, so settings saved with fewer fields still load.
        /// </summary>
        public SqlMaintenanceSettings GetSettings()
        {
            var settings = _queryProcessor.Process(new GetSqlMaintenanceSettingsQuery());
            if (string.IsNullOrWhiteSpace(settings))
            {
                return SqlMaintenanceSettings.CreateDefaultWithBackupDisabled();
            }

            try
            {
                return JsonConvert.DeserializeObject<SqlMaintenanceSettings>(settings, new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Populate
                });
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                return SqlMaintenanceSettings.CreateDefaultWithBackupDisabled();
            }
        }

        /// <summary>
        /// Errors from serialising or from the command are logged and swallowed, so a caller cannot
        /// tell whether the save took effect.
        /// </summary>
        public void SaveSettings(SqlMaintenanceSettings settings)
        {
            try
            {
                var result = JsonConvert.SerializeObject(settings);
                _commandProcessor.Process(SaveSqlMaintenanceSettingsCommand.Create(result));
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Nothing is saved when AddExceptionToSettings returns null, which happens when the
        /// database is already an exception.
        /// </summary>
        public void AddDatabaseException(string connectionString)
        {
            var settingsFromDb = GetSettings() ?? SqlMaintenanceSettings.CreateDefaultWithBackupDisabled();

            var resultSettings = AddExceptionToSettings(connectionString, settingsFromDb);

            if (resultSettings == null)
            {
                return;
            }

            SaveSettings(resultSettings);
        }

        /// <summary>
        /// The connection string is wrapped in a ConnectionInfo to reuse the
        /// ToDbConnectionsWithAdditionalInfo conversion, which supplies host name, instance and
        /// database. The settings passed in are not modified, because the exception list is copied
        /// into a new List before the entry is added.
        /// </summary>
        internal SqlMaintenanceSettings AddExceptionToSettings(string connectionString, SqlMaintenanceSettings settings)
        {
            var connectionInfo = new ConnectionInfo
            {
                ConnectionString = connectionString,
                ApplicationId = -1,
                Name = "Exception"
            };

            var databaseConnectionsWithAdditionalInfo =
                connectionInfo.ToDbConnectionsWithAdditionalInfo();
            var recoveryModel = databaseConnectionsWithAdditionalInfo.GetRecoveryModel();
            var databaseInformation =  SqlDatabaseInformation.Create(
                databaseConnectionsWithAdditionalInfo.Hostname,
                databaseConnectionsWithAdditionalInfo.Instance,
                databaseConnectionsWithAdditionalInfo.Database,
                recoveryModel);

            var exceptions = new List<SqlDatabaseInformation>();
            if (settings.DatabaseExceptions != null)
            {
                exceptions = new List<SqlDatabaseInformation>(settings.DatabaseExceptions);
            }

            // Duplicates are found by exact, case-sensitive comparison of HostAndInstance and
            // DatabaseName, so a database named Sales and one named SALES on the same host and
            // instance count as two entries.
            if (exceptions.FirstOrDefault(x => string.Equals(x.HostAndInstance, databaseInformation.HostAndInstance) && string.Equals(x.DatabaseName, databaseInformation.DatabaseName)) == null)
            {
                exceptions.Add(databaseInformation);

                return SqlMaintenanceSettings.Create(
                    settings.BackupEnabled,
                    settings.FullBackupPattern,
                    settings.DifferentialBackupPattern,
                    settings.BackupLogPattern,
                    settings.Signalisation,
                    exceptions,
                    settings.CleanupTimeWeeks,
                    settings.CommandTimeout,
                    settings.BackupInformations);
            }

            // Null tells the caller there is nothing to save.
            return null;
        }
    }
}
