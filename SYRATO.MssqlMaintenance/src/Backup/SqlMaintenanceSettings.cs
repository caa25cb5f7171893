/*
 * Complete backup configuration: whether backup is on, a schedule for full, differential and
 * transaction-log backups, signalisation, database exceptions, cleanup age, command timeout and
 * backup information. Instances come from Create, from the two default factories, or from Json.NET
 * through the constructor marked JsonConstructor. Only Create checks its arguments. Only
 * BackupInformations can be replaced after construction, and only by code in the same assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SYRATO.MssqlMaintenance.Common;
using Newtonsoft.Json;

namespace SYRATO.MssqlMaintenance.Backup
{
    public class SqlMaintenanceSettings
    {
        /// <summary>
        /// Only the three schedules must be non-null. Signalisation, databaseExceptions and
        /// backupInformations may be null, and cleanupTimeWeeks and commandTimeout are not
        /// range-checked.
        /// </summary>
        public static SqlMaintenanceSettings Create(bool backupEnabled, JobRecurrencePattern jobRecurrencePatternFullBackup, JobRecurrencePattern jobRecurrencePatternDifferentialBackup, JobRecurrencePattern jobRecurrencePatternBackupTransactionLog, SqlMaintenanceSignalisation signalisation, IEnumerable<SqlDatabaseInformation> databaseExceptions, int cleanupTimeWeeks, int commandTimeout, IEnumerable<SqlBackupInformation> backupInformations)
        {
            if (jobRecurrencePatternFullBackup == null)
            {
                throw new ArgumentNullException(nameof(jobRecurrencePatternFullBackup));
            }
            
            if (jobRecurrencePatternDifferentialBackup == null)
            {
                throw new ArgumentNullException(nameof(jobRecurrencePatternDifferentialBackup));
            }

            if (jobRecurrencePatternBackupTransactionLog == null)
            {
                throw new ArgumentNullException(nameof(jobRecurrencePatternBackupTransactionLog));
            }

            return new SqlMaintenanceSettings(backupEnabled, jobRecurrencePatternFullBackup, jobRecurrencePatternDifferentialBackup, jobRecurrencePatternBackupTransactionLog, signalisation, databaseExceptions, cleanupTimeWeeks, commandTimeout, backupInformations);
        }

        public static SqlMaintenanceSettings CreateDefaultWithBackupEnabled()
        {
            return CreateDefault(true);
        }

        public static SqlMaintenanceSettings CreateDefaultWithBackupDisabled()
        {
            return CreateDefault(false);
        }

        /// <summary>
        /// Defaults: full backup Saturday at 22:00, differential Monday to Friday at 22:00, and log
        /// backup every 30 minutes from 06:00 to 20:00 except Sunday. Cleanup is 1 week, command
        /// timeout is 3600, and the exception and backup-information lists are null. The full and
        /// differential defaults both fall at 22:00 but on disjoint days.
        /// </summary>
        private static SqlMaintenanceSettings CreateDefault(bool enable)
        {
            var defaultFullBackupPattern = JobRecurrencePattern.CreateOncePerWeekPattern(DayOfWeek.Saturday, new TimeSpan(22, 00, 00));
            var defaultDifferentialBackupPattern = JobRecurrencePattern.CreateOncePerDayPattern(new TimeSpan(22, 00, 00), DayOfWeek.Saturday, DayOfWeek.Sunday);
            var defaultBackupLogPattern = JobRecurrencePattern.CreatePeriodicalEveryDayPattern(new TimeSpan(06, 00, 00), new TimeSpan(20, 00, 00), 30, DayOfWeek.Sunday);
            return new SqlMaintenanceSettings(enable, defaultFullBackupPattern, defaultDifferentialBackupPattern, defaultBackupLogPattern, new SqlMaintenanceSignalisation(), null, 1, 3600, null);
        }

        /// <summary>
        /// Json.NET fills get-only properties only through parameters whose names match, as
        /// backupEnabled, cleanupTimeWeeks and commandTimeout do. The schedule parameter names
        /// differ from FullBackupPattern and the others, so those values arrive through the private
        /// setters marked JsonProperty. Deserialized settings skip Create, so its null checks do
        /// not apply.
        /// </summary>
        [JsonConstructor]
        private SqlMaintenanceSettings(bool backupEnabled, JobRecurrencePattern jobRecurrencePatternFullBackup,
            JobRecurrencePattern jobRecurrencePatternDifferentialBackup,
            JobRecurrencePattern jobRecurrencePatternBackupTransactionLog, SqlMaintenanceSignalisation signalisation,
            IEnumerable<SqlDatabaseInformation> databaseExceptions,
            int cleanupTimeWeeks,
            int commandTimeout,
            IEnumerable<SqlBackupInformation> backupInformations)
        {
            this.BackupEnabled = backupEnabled;
            this.FullBackupPattern = jobRecurrencePatternFullBackup;
            this.DifferentialBackupPattern = jobRecurrencePatternDifferentialBackup;
            this.BackupLogPattern = jobRecurrencePatternBackupTransactionLog;
            this.Signalisation = signalisation;
            this.DatabaseExceptions = databaseExceptions;
            this.CleanupTimeWeeks = cleanupTimeWeeks;
            this.CommandTimeout = commandTimeout;
            this.BackupInformations = backupInformations;
        }

        public bool BackupEnabled { get; }

        [JsonProperty]
        public JobRecurrencePattern FullBackupPattern { get; private set; }

        [JsonProperty]
        public JobRecurrencePattern DifferentialBackupPattern { get; private set; }

        [JsonProperty]
        public JobRecurrencePattern BackupLogPattern { get; private set; }

        [JsonProperty]
        public SqlMaintenanceSignalisation Signalisation { get; private set; }

        [JsonProperty]
        public IEnumerable<SqlDatabaseInformation> DatabaseExceptions { get; private set; }

        public int CleanupTimeWeeks { get; }

        /// <summary>
        /// 3600 is the same value CreateDefault passes for commandTimeout.
        /// </summary>
        [DefaultValue(3600)]
        public int CommandTimeout { get; }

        /// <summary>
        /// The internal setter lets code in this assembly replace the collection after
        /// construction, unlike every other property.
        /// </summary>
        [JsonProperty]
        public IEnumerable<SqlBackupInformation> BackupInformations { get; internal set; }
    }
}
