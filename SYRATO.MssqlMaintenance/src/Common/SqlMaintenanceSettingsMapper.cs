/*
 * Converts maintenance settings to and from their data-transfer objects. The DTO stores day
 * choices as seven weekday flags, but patterns are rebuilt from a list of excluded days, so
 * GetExcludedDays turns unchecked days into exclusions. Going out, empty or null exception and
 * backup lists become null; coming in, null lists become empty ones, so an empty list survives a
 * round trip as empty. Rebuilt full and differential patterns always run once per day and the log
 * pattern always runs periodically, whatever RunOncePerDay says on the DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlMaintenanceSettingsMapper : ISqlMaintenanceSettingsMapper
    {
        /// <summary>
        /// The three patterns and Signalisation are dereferenced directly, so all four must be
        /// non-null on the settings passed in.
        /// </summary>
        public SqlMaintenanceSettingsDto MapSettingsToDto(SqlMaintenanceSettings settings)
        {
            var settingsDto = new SqlMaintenanceSettingsDto
            {
                BackupEnabled = settings.BackupEnabled,
                FullBackupPattern = MapJobRecurrencePattern(settings.FullBackupPattern),
                BackupLogPattern = MapJobRecurrencePattern(settings.BackupLogPattern),
                DifferentialBackupPattern = MapJobRecurrencePattern(settings.DifferentialBackupPattern),
                Signalisation = new SqlMaintenanceSignalisationDto
                {
                    EmailForSuccessfulBackups = settings.Signalisation.EmailForSuccessfulBackups,
                    EmailForFailedBackups = settings.Signalisation.EmailForFailedBackups,
                    SendEmailWhenFullBackupSuccessful = settings.Signalisation.SendEmailWhenFullBackupSuccessful,
                    SendEmailWhenLogBackupSuccessful = settings.Signalisation.SendEmailWhenLogBackupSuccessful,
                    SendEmailWhenDiffBackupSuccessful = settings.Signalisation.SendEmailWhenDiffBackupSuccessful,
                },
                DatabaseExceptions = MapDatabaseExceptions(settings.DatabaseExceptions),
                CleanupTimeWeeks = settings.CleanupTimeWeeks,
                CommandTimeout = settings.CommandTimeout,
                BackupInformations = MapBackupInformations(settings.BackupInformations),
            };
            return settingsDto;
        }

        /// <summary>
        /// Returns null rather than an empty list for both null and empty input. The input is
        /// materialised once, so it is enumerated only once.
        /// </summary>
        private IEnumerable<SqlDatabaseInformationDto> MapDatabaseExceptions(
            IEnumerable<SqlDatabaseInformation> databaseExceptions)
        {
            if (databaseExceptions == null)
            {
                return null;
            }

            var exceptions = databaseExceptions.ToList();
            if (!exceptions.Any())
            {
                return null;
            }

            return exceptions
                .Select(exception => new SqlDatabaseInformationDto
                {
                    DatabaseName = exception.DatabaseName,
                    Hostname = exception.Hostname,
                    Instance = exception.Instance,
                    RecoveryModel = exception.RecoveryModel,
                })
                .ToList();
        }

        /// <summary>
        /// Follows the same null-for-empty rule as MapDatabaseExceptions, carrying over host,
        /// instance, database and the MakeFullBackup flag.
        /// </summary>
        private IEnumerable<SqlBackupInformationDto> MapBackupInformations(
            IEnumerable<SqlBackupInformation> backupInformations)
        {
            if (backupInformations == null)
            {
                return null;
            }

            var informations = backupInformations.ToList();
            if (!informations.Any())
            {
                return null;
            }

            return informations.Select(info => new SqlBackupInformationDto
            {
                Hostname = info.Hostname,
                DatabaseName = info.DatabaseName,
                Instance= info.Instance,
                MakeFullBackup = info.MakeFullBackup,
            }).ToList();
        }

        /// <summary>
        /// Requires non-null patterns and Signalisation on the DTO. Exceptions and backup entries
        /// are rebuilt through their Create factories rather than reused from the DTO.
        /// </summary>
        public SqlMaintenanceSettings MapSettingsDtoToSettings(SqlMaintenanceSettingsDto settings)
        {
            // Full and differential backups use only the daily point in time; the DTO's period,
            // start and stop values are not read for them.
            var fullPattern = JobRecurrencePattern.CreateOncePerDayPattern(
                    settings.FullBackupPattern.PointInTimeForDailyRun,
                    this.GetExcludedDays(settings.FullBackupPattern));

            var differentialPattern =
                JobRecurrencePattern.CreateOncePerDayPattern(
                    settings.DifferentialBackupPattern.PointInTimeForDailyRun,
                    this.GetExcludedDays(settings.DifferentialBackupPattern));

            // The log pattern takes the start, stop and period values and ignores
            // PointInTimeForDailyRun.
            var logPattern =
                JobRecurrencePattern.CreatePeriodicalEveryDayPattern(
                    settings.BackupLogPattern.StartFromPointInTime,
                    settings.BackupLogPattern.StopAtPointInTime,
                    settings.BackupLogPattern.PeriodInMinutes,
                    this.GetExcludedDays(settings.BackupLogPattern));

            var signalisation = new SqlMaintenanceSignalisation
            {
                EmailForSuccessfulBackups = settings.Signalisation.EmailForSuccessfulBackups,
                EmailForFailedBackups = settings.Signalisation.EmailForFailedBackups,
                SendEmailWhenFullBackupSuccessful = settings.Signalisation.SendEmailWhenFullBackupSuccessful,
                SendEmailWhenLogBackupSuccessful = settings.Signalisation.SendEmailWhenLogBackupSuccessful,
                SendEmailWhenDiffBackupSuccessful = settings.Signalisation.SendEmailWhenDiffBackupSuccessful,
            };

            var exceptions = new List<SqlDatabaseInformation>();
            if (settings.DatabaseExceptions != null)
            {

                exceptions.AddRange(settings.DatabaseExceptions.Select(databaseException => SqlDatabaseInformation.Create(
                   databaseException.Hostname,
                   databaseException.Instance,
                   databaseException.DatabaseName,
                   databaseException.RecoveryModel)));

            }

            var backupInfos = new List<SqlBackupInformation>();

            if (settings.BackupInformations != null)
            {
                backupInfos.AddRange(settings.BackupInformations.Select(info =>
                    SqlBackupInformation.Create(info.Hostname, info.Instance, info.DatabaseName, info.MakeFullBackup)));
            }
            

            return SqlMaintenanceSettings.Create(
                settings.BackupEnabled,
                fullPattern,
                differentialPattern,
                logPattern,
                signalisation,
                exceptions,
                settings.CleanupTimeWeeks,
                settings.CommandTimeout,
                backupInfos
                );
        }

        /// <summary>
        /// Inverts the seven flags: each weekday whose flag is false is returned as excluded, in
        /// Monday-to-Sunday order. With Monday to Friday set, the result is [Saturday, Sunday];
        /// with all seven set, it is empty. Alldays is not consulted.
        /// </summary>
        private DayOfWeek[] GetExcludedDays(JobRecurrencePatternDto settings)
        {
            var daysInWeek = new List<DayOfWeek>();
            if (!settings.Monday)
            {
                daysInWeek.Add(DayOfWeek.Monday);
            }

            if (!settings.Tuesday)
            {
                daysInWeek.Add(DayOfWeek.Tuesday);
            }

            if (!settings.Wednesday)
            {
                daysInWeek.Add(DayOfWeek.Wednesday);
            }

            if (!settings.Thursday)
            {
                daysInWeek.Add(DayOfWeek.Thursday);
            }

            if (!settings.Friday)
            {
                daysInWeek.Add(DayOfWeek.Friday);
            }

            if (!settings.Saturday)
            {
                daysInWeek.Add(DayOfWeek.Saturday);
            }

            if (!settings.Sunday)
            {
                daysInWeek.Add(DayOfWeek.Sunday);
            }

            return daysInWeek.ToArray();
        }

        /// <summary>
        /// Copies every flag and time field as is, including Alldays and RunOncePerDay, which the
        /// reverse mapping does not read.
        /// </summary>
        private JobRecurrencePatternDto MapJobRecurrencePattern(JobRecurrencePattern pattern)
        {
            return new JobRecurrencePatternDto
            {
                Sunday = pattern.Sunday,
                Saturday = pattern.Saturday,
                Monday = pattern.Monday,
                Alldays = pattern.Alldays,
                Friday = pattern.Friday,
                PeriodInMinutes = pattern.PeriodInMinutes,
                PointInTimeForDailyRun = pattern.PointInTimeForDailyRun,
                RunOncePerDay = pattern.RunOncePerDay,
                StartFromPointInTime = pattern.StartFromPointInTime,
                StopAtPointInTime = pattern.StopAtPointInTime,
                Thursday = pattern.Thursday,
                Tuesday = pattern.Tuesday,
                Wednesday = pattern.Wednesday
            };
        }

        /// <summary>
        /// Returns the first set weekday in Monday-to-Sunday order and throws when none is set;
        /// e.g. with Wednesday and Friday set it returns Wednesday.
        /// </summary>
        private DayOfWeek GetDayOfWeekFromJobPattern(JobRecurrencePatternDto pattern)
        {
            if (pattern.Monday)
            {
                return DayOfWeek.Monday;
            }

            if (pattern.Tuesday)
            {
                return DayOfWeek.Tuesday;
            }
            if (pattern.Wednesday)
            {
                return DayOfWeek.Wednesday;
            }

            if (pattern.Thursday)
            {
                return DayOfWeek.Thursday;
            }
            if (pattern.Friday)
            {
                return DayOfWeek.Friday;
            }

            if (pattern.Saturday)
            {
                return DayOfWeek.Saturday;
            }
            if (pattern.Sunday)
            {
                return DayOfWeek.Sunday;
            }

            throw new ArgumentException("No weekday has been set.");
        }
    }

    /// <summary>
    /// Holds the email recipients for successful and failed backups and one switch per backup type
    /// for success mails; the mapper copies it field by field in both directions.
    /// </summary>
    public class SqlMaintenanceSignalisation
    {
        public string EmailForFailedBackups { get; set; }
        public string EmailForSuccessfulBackups { get; set; }
        public bool SendEmailWhenFullBackupSuccessful { get; set; }
        public bool SendEmailWhenDiffBackupSuccessful { get; set; }
        public bool SendEmailWhenLogBackupSuccessful { get; set; }
    }
}
