/*
 * Serves the authenticated SQL maintenance page of the server app, with each POST action
 * forwarding to the injected IServerAppToServerSvc and returning the result as JSON through
 * JsonResponseFactory inside SharedControllerMethods.TryExecute. Settings travel in both
 * directions: read actions map the settings DTO plus the configured databases into
 * SqlMaintenanceSettingsViewModel, and the save action maps that view model back into a DTO.
 * Database backup information is enriched with a computed NoRecentBackup flag, which also feeds a
 * list of readable alert strings. Switching a recovery model to simple is allowed only after
 * several checks, the last of which re-reads the stored settings. The controller keeps no state of
 * its own besides the service reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Helper;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// Authorize makes MVC reject unauthenticated requests before any action runs, so every
    /// endpoint below assumes a signed-in user.
    /// </summary>
    [NoCache]
    [Authorize]
    public class SqlMaintenanceController : SyratoBaseController
    {
        /// <summary>
        /// The only dependency; every action reads or writes through it, so the controller caches
        /// nothing between requests.
        /// </summary>
        private readonly IServerAppToServerSvc _serverAppToServerSvc;

        public SqlMaintenanceController(IServerAppToServerSvc serverAppToServerSvc)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
        }

        /// <summary>
        /// Returns the page shell only; all data is fetched afterwards through the POST actions.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetSqlMaintenanceLogEntries()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The Type value is turned into its string form so the client receives readable
                // text in the JSON rather than the raw value.
                var logEntries = _serverAppToServerSvc.GetSqlMaintenanceLogEntries().Select(e => new
                {
                    Type = e.Type.ToString(),
                    Message = e.Message,
                    DatabaseName = e.DatabaseName,
                    Time = e.Time
                });

                return Json(JsonResponseFactory.SuccessResponse(logEntries));
            });
        }

        [HttpPost]
        public JsonResult GetSqlMaintenanceDatabaseExceptions()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                //load settings
                var settings = _serverAppToServerSvc.GetSqlMaintenanceSettings();
                //load all databases
                var databases = _serverAppToServerSvc.GetAllConfiguredDatabases().ToList();
                // DatabaseExceptions may be null in the stored settings, so the null-conditional
                // passes null to BackupExceptionLoader instead of throwing here.
                var exceptions = BackupExceptionLoader.GetExceptions(databases, settings.DatabaseExceptions?.ToList());

                return Json(JsonResponseFactory.SuccessResponse(exceptions));
            });
        }

        [HttpPost]
        public JsonResult GetSqlMaintenanceInformations()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                //load all databases
                var informations = GetDatabaseInformations();

                return Json(JsonResponseFactory.SuccessResponse(informations));
            });
        }

        /// <summary>
        /// Materializes the service result once and projects each entry into an anonymous object
        /// typed as dynamic, so callers can read members such as NoRecentBackup and HostName by
        /// late binding without a named view model.
        /// </summary>
        private IEnumerable<dynamic> GetDatabaseInformations()
        {
            var sqlMaintenanceInformations = _serverAppToServerSvc.GetSqlMaintenanceInformations().ToList();

            //map to anonymous type
            var result = new List<dynamic>();
            foreach (var sqlMaintenanceInformation in sqlMaintenanceInformations)
            {
                // NoRecentBackup is evaluated against DateTime.Now at mapping time, so the flag
                // reflects the moment of the request, not when the backup data was recorded.
                result.Add(new
                {
                    NoRecentBackup = NoRecentBackup(sqlMaintenanceInformation),
                    DatabaseName = sqlMaintenanceInformation.DatabaseName,
                    Instance = sqlMaintenanceInformation.Instance,
                    HostName = sqlMaintenanceInformation.HostName,
                    LastBackupDiffential = sqlMaintenanceInformation.LastBackupDiffential,
                    LastBackupFull = sqlMaintenanceInformation.LastBackupFull,
                    LastBackupLog = sqlMaintenanceInformation.LastBackupLog,
                    BackupPath = sqlMaintenanceInformation.BackupPath
                });
            }

            return result;
        }


        [HttpPost]
        public JsonResult GetDatabasesWithNoRecentBackup()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                //load all databases
                var informations = GetDatabaseInformations();

                // Works on dynamic items: Where filters on the computed flag, and Cast<string>
                // turns the dynamic strings into a typed list. Example: HostName "srv1", Instance
                // "SQL01", DatabaseName "Shop" gives "Instanz: srv1/SQL01 - Datenbank: Shop"; with
                // a blank Instance the "/SQL01" part is dropped.
                var result = informations
                    .Where(x => x.NoRecentBackup)
                    .ToList()
                    .Select(entry => "Instanz: " + entry.HostName +
                                     (!string.IsNullOrWhiteSpace(entry.Instance) ? $"/{entry.Instance}" : string.Empty) +
                                     " - Datenbank: " + entry.DatabaseName)
                    .Cast<string>()
                    .ToList();


                return Json(JsonResponseFactory.SuccessResponse(result));
            });
        }

        /// <summary>
        /// Flags a database when its newest backup of any kind (differential, full or log) is older
        /// than the threshold. Example: a full backup 10 days ago and a log backup 2 days ago give
        /// a newest backup of 2 days, which is not flagged.
        /// </summary>
        private bool NoRecentBackup(SqlMaintenanceInformation sqlMaintenanceInformation)
        {
            // The threshold is seven days, whatever the variable name says.
            TimeSpan threeDays = TimeSpan.FromDays(7);
            var lastBackupTimes = new List<DateTime>();
            // The null-conditional means a null argument adds nothing to the list and so reaches
            // the early return below.
            if (sqlMaintenanceInformation?.LastBackupDiffential != null)
            {
                lastBackupTimes.Add(sqlMaintenanceInformation.LastBackupDiffential.Value);
            }
            
            if (sqlMaintenanceInformation?.LastBackupFull != null)
            {
                lastBackupTimes.Add(sqlMaintenanceInformation.LastBackupFull.Value);
            }
            
            if (sqlMaintenanceInformation?.LastBackupLog != null)
            {
                lastBackupTimes.Add(sqlMaintenanceInformation.LastBackupLog.Value);
            }

            // A database with no recorded backup, or a null entry, is reported as not flagged
            // rather than as overdue.
            if (lastBackupTimes.Count == 0)
            {
                return false;
            }

            var lastBackup = lastBackupTimes.Max();
            var timeSpan = DateTime.Now - lastBackup;

            // The comparison is strictly greater, so a backup exactly seven days old does not
            // count as overdue yet.
            return timeSpan>threeDays;
        }


        [HttpPost]
        public JsonResult GetSqlMaintenanceSettings()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                //load settings
                var setting = _serverAppToServerSvc.GetSqlMaintenanceSettings();
                var databases = _serverAppToServerSvc.GetAllConfiguredDatabases();

                var viewModel = MapSettingToViewModel(setting, databases.ToList());

                return Json(JsonResponseFactory.SuccessResponse(viewModel));
            });
        }

        /// <summary>
        /// Same shape as GetSqlMaintenanceSettings, but starts from the service's default settings,
        /// so the client can show defaults without saving them.
        /// </summary>
        [HttpPost]
        public JsonResult GetDefaultSqlMaintenanceSettings()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                //load settings
                var setting = _serverAppToServerSvc.GetDefaultSqlMaintenanceSettings();
                var databases = _serverAppToServerSvc.GetAllConfiguredDatabases();

                var viewModel = MapSettingToViewModel(setting, databases.ToList());

                return Json(JsonResponseFactory.SuccessResponse(viewModel));
            });
        }
        /// <summary>
        /// The setting, its three recurrence patterns and Signalisation are dereferenced directly,
        /// so the service must supply all of them; only DatabaseExceptions is allowed to be null.
        /// The transaction-log fields use a From/To window and a period in minutes instead of the
        /// single daily time that full and differential backups use.
        /// </summary>
        private SqlMaintenanceSettingsViewModel MapSettingToViewModel(
            SqlMaintenanceSettingsDto setting,
            List<SqlDatabaseInformationDto> databases)
        {
            var viewModel = new SqlMaintenanceSettingsViewModel
            {
                IsBackupActive = setting.BackupEnabled,
                IsFullMonday = setting.FullBackupPattern.Monday,
                IsFullTuesday = setting.FullBackupPattern.Tuesday,
                IsFullWednesday = setting.FullBackupPattern.Wednesday,
                IsFullThursday = setting.FullBackupPattern.Thursday,
                IsFullFriday = setting.FullBackupPattern.Friday,
                IsFullSaturday = setting.FullBackupPattern.Saturday,
                IsFullSunday = setting.FullBackupPattern.Sunday,
                TimeFullBackup = setting.FullBackupPattern.PointInTimeForDailyRun,
                IsDiffMonday = setting.DifferentialBackupPattern.Monday,
                IsDiffTuesday = setting.DifferentialBackupPattern.Tuesday,
                IsDiffWednesday = setting.DifferentialBackupPattern.Wednesday,
                IsDiffThursday = setting.DifferentialBackupPattern.Thursday,
                IsDiffFriday = setting.DifferentialBackupPattern.Friday,
                IsDiffSaturday = setting.DifferentialBackupPattern.Saturday,
                IsDiffSunday = setting.DifferentialBackupPattern.Sunday,
                TimeDiffBackup = setting.DifferentialBackupPattern.PointInTimeForDailyRun,
                TimeTransFrom = setting.BackupLogPattern.StartFromPointInTime,
                TimeTransTo = setting.BackupLogPattern.StopAtPointInTime,
                IsTransMonday = setting.BackupLogPattern.Monday,
                IsTransTuesday = setting.BackupLogPattern.Tuesday,
                IsTransWednesday = setting.BackupLogPattern.Wednesday,
                IsTransThursday = setting.BackupLogPattern.Thursday,
                IsTransFriday = setting.BackupLogPattern.Friday,
                IsTransSaturday = setting.BackupLogPattern.Saturday,
                IsTransSunday = setting.BackupLogPattern.Sunday,
                TransPeriod = setting.BackupLogPattern.PeriodInMinutes,
                EmailForFailedBackups = setting.Signalisation.EmailForFailedBackups,
                EmailForSuccessfulBackups = setting.Signalisation.EmailForSuccessfulBackups,
                SendEmailWhenDiffBackupSuccessful = setting.Signalisation.SendEmailWhenDiffBackupSuccessful,
                SendEmailWhenLogBackupSuccessful = setting.Signalisation.SendEmailWhenLogBackupSuccessful,
                SendEmailWhenFullBackupSuccessful = setting.Signalisation.SendEmailWhenFullBackupSuccessful,
                Exceptions = BackupExceptionLoader.GetExceptions(databases, setting.DatabaseExceptions?.ToList()),
                CleanupTimeWeeks = setting.CleanupTimeWeeks,
                CommandTimeout = setting.CommandTimeout
            };

            return viewModel;
        }
        /// <summary>
        /// Returns the first day flagged in Monday-to-Sunday order, numbered Monday 1 through
        /// Saturday 6 and Sunday 0. A pattern with Tuesday and Friday set returns 2; a pattern with
        /// no day set falls back to 1.
        /// </summary>
        private int GetWeekDay(JobRecurrencePatternDto pattern)
        {
            if (pattern.Monday)
                return 1;
            if (pattern.Tuesday)
                return 2;
            if (pattern.Wednesday)
                return 3;
            if (pattern.Thursday)
                return 4;
            if (pattern.Friday)
                return 5;
            if (pattern.Saturday)
                return 6;
            if (pattern.Sunday)
                return 0;
            return 1; // default: Monday
        }

        [HttpPost]
        public JsonResult SwitchRecoveryModelToSimple(SqlDatabaseInformationViewModel databaseInformationViewModel)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                try
                {
                    // Rejects in a fixed order: nothing posted, then a database the client marks
                    // as not selectable or as backed up, then one missing from the stored
                    // exception list.
                    if (databaseInformationViewModel == null)
                    {
                        return Json(JsonResponseFactory.ErrorResponse("Keine Datenbank zum Umstellen übergeben."));
                    }

                    if (!databaseInformationViewModel.Selectable || databaseInformationViewModel.MakeBackup)
                    {
                        return Json(JsonResponseFactory.ErrorResponse("Wiederherstellungsmodell darf nicht umgestellt werden."));
                    }


                    // Only the identifying fields are copied, because the service call and the
                    // exception lookup need nothing more.
                    SqlDatabaseInformationDto sqlDatabaseInformation = new SqlDatabaseInformationDto
                    {
                        DatabaseName = databaseInformationViewModel.DatabaseName,
                        Instance = databaseInformationViewModel.Instance,
                        Hostname = databaseInformationViewModel.Hostname
                    };

                    //check if this database is in the list of exceptions
                    if (!DatabaseIsInExceptions(sqlDatabaseInformation))
                    {
                        // The client flags alone are not enough: the database must also appear in
                        // the stored exceptions, so a database whose backups the system manages
                        // keeps its recovery model.
                        return Json(JsonResponseFactory.ErrorResponse("Wiederherstellungsmodell kann nicht geändert werden, da das Backup vom SELLEZO verwaltet wird."));
                    }

                    //save changes
                    _serverAppToServerSvc.SwitchRecoveryModelToSimple(sqlDatabaseInformation);


                    return Json(JsonResponseFactory.SuccessResponse());
                }
                catch (Exception e)
                {
                    // Exceptions are turned into an error response carrying the exception message,
                    // so the client gets a JSON error object.
                    return Json(JsonResponseFactory.ErrorResponse(e.Message));
                }
            });
        }
        /// <summary>
        /// Reloads the settings from the service on every call and matches both HostAndInstance and
        /// DatabaseName case-insensitively under the current culture, so "SHOP" and "shop" on the
        /// same host count as the same database.
        /// </summary>
        private bool DatabaseIsInExceptions(SqlDatabaseInformationDto sqlDatabaseInformation)
        {
            return _serverAppToServerSvc.GetSqlMaintenanceSettings().DatabaseExceptions.Any(x =>
                string.Equals(x.HostAndInstance, sqlDatabaseInformation.HostAndInstance, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(x.DatabaseName, sqlDatabaseInformation.DatabaseName, StringComparison.CurrentCultureIgnoreCase));
        }

        [HttpPost]
        public JsonResult SaveSqlMaintenanceSettings(SqlMaintenanceSettingsViewModel settingViewModel)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                try
                {
                    //map to dto
                    var setting = MapViewModelToSettings(settingViewModel);

                    //save
                    _serverAppToServerSvc.SaveSqlMaintenanceSettings(setting);

                    return Json(JsonResponseFactory.SuccessResponse());
                }
                catch (Exception e)
                {
                    return Json(JsonResponseFactory.ErrorResponse(e.Message));
                }
            });
        }
        /// <summary>
        /// The three patterns and Signalisation are created up front, so the returned DTO always
        /// has these nested objects even when the view model is null.
        /// </summary>
        private SqlMaintenanceSettingsDto MapViewModelToSettings(SqlMaintenanceSettingsViewModel viewModel)
        {
            var setting = new SqlMaintenanceSettingsDto
            {
                BackupLogPattern = new JobRecurrencePatternDto(),
                DifferentialBackupPattern = new JobRecurrencePatternDto(),
                FullBackupPattern = new JobRecurrencePatternDto(),
                Signalisation = new SqlMaintenanceSignalisationDto(),
            };

            if (viewModel == null)
            {
                // A null view model yields a DTO with only constructor defaults, and
                // SaveSqlMaintenanceSettings stores that as it is.
                return setting;
            }

            setting.BackupEnabled = viewModel.IsBackupActive;
            setting.CleanupTimeWeeks = viewModel.CleanupTimeWeeks;
            setting.CommandTimeout = viewModel.CommandTimeout;

            //FullBackupPattern
            setting.FullBackupPattern.Monday = viewModel.IsFullMonday;
            setting.FullBackupPattern.Tuesday = viewModel.IsFullTuesday;
            setting.FullBackupPattern.Wednesday = viewModel.IsFullWednesday;
            setting.FullBackupPattern.Thursday = viewModel.IsFullThursday;
            setting.FullBackupPattern.Friday = viewModel.IsFullFriday;
            setting.FullBackupPattern.Saturday = viewModel.IsFullSaturday;
            setting.FullBackupPattern.Sunday = viewModel.IsFullSunday;
            setting.FullBackupPattern.PointInTimeForDailyRun = viewModel.TimeFullBackup;

            //DifferentialBackupPattern
            setting.DifferentialBackupPattern.Monday = viewModel.IsDiffMonday;
            setting.DifferentialBackupPattern.Tuesday = viewModel.IsDiffTuesday;
            setting.DifferentialBackupPattern.Wednesday = viewModel.IsDiffWednesday;
            setting.DifferentialBackupPattern.Thursday = viewModel.IsDiffThursday;
            setting.DifferentialBackupPattern.Friday = viewModel.IsDiffFriday;
            setting.DifferentialBackupPattern.Saturday = viewModel.IsDiffSaturday;
            setting.DifferentialBackupPattern.Sunday = viewModel.IsDiffSunday;
            setting.DifferentialBackupPattern.PointInTimeForDailyRun = viewModel.TimeDiffBackup;

            //BackupLogPattern
            setting.BackupLogPattern.Monday = viewModel.IsTransMonday;
            setting.BackupLogPattern.Tuesday = viewModel.IsTransTuesday;
            setting.BackupLogPattern.Wednesday = viewModel.IsTransWednesday;
            setting.BackupLogPattern.Thursday = viewModel.IsTransThursday;
            setting.BackupLogPattern.Friday = viewModel.IsTransFriday;
            setting.BackupLogPattern.Saturday = viewModel.IsTransSaturday;
            setting.BackupLogPattern.Sunday = viewModel.IsTransSunday;
            setting.BackupLogPattern.StartFromPointInTime = viewModel.TimeTransFrom;
            setting.BackupLogPattern.StopAtPointInTime = viewModel.TimeTransTo;
            setting.BackupLogPattern.PeriodInMinutes = viewModel.TransPeriod;

            //Signalisation
            setting.Signalisation.EmailForFailedBackups = viewModel.EmailForFailedBackups;
            setting.Signalisation.EmailForSuccessfulBackups = viewModel.EmailForSuccessfulBackups;
            setting.Signalisation.SendEmailWhenDiffBackupSuccessful = viewModel.SendEmailWhenDiffBackupSuccessful;
            setting.Signalisation.SendEmailWhenFullBackupSuccessful = viewModel.SendEmailWhenFullBackupSuccessful;
            setting.Signalisation.SendEmailWhenLogBackupSuccessful = viewModel.SendEmailWhenLogBackupSuccessful;

            // Only entries the user did not mark for backup become exceptions. Example: three
            // listed databases with MakeBackup true, false, false save two exceptions. When the
            // view model carries no list, DatabaseExceptions keeps whatever value the DTO
            // constructor gives it.
            if (viewModel.Exceptions != null)
            {
                setting.DatabaseExceptions = viewModel.Exceptions
                    .Where(x => !x.MakeBackup)
                    .Select(database => new SqlDatabaseInformationDto
                    {
                        DatabaseName = database.DatabaseName,
                        Instance = database.Instance,
                        Hostname = database.Hostname
                    }).ToList();
            }

            return setting;
        }
    }
}
