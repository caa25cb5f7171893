/*
 * Runs SQL Server backup maintenance by scheduling backup jobs on a Quartz scheduler and tearing
 * them down again. Start loads the settings, tries to convert their exception settings against the
 * collected connection information and save the result, then schedules jobs only when backups are
 * enabled and the worker is not already running. Stop shuts down and clears the scheduler and
 * empties the shared job data map. The _starting and _shutingDown flags mark transitions that
 * WaitForPendingStateFinished polls on before Start or Stop proceeds. Restart runs Stop, then
 * database preparation, then Start.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.MssqlMaintenance.Extensions;
using Quartz;

namespace SYRATO.MssqlMaintenance
{
    internal partial class MaintenanceWorker : IMaintenanceWorker, IDisposable
    {
        private readonly ISqlMaintenanceSettingsManager _sqlSettingsManager;
        private readonly JobDataMap _jobDataMap;
        /// <summary>
        /// Not readonly because Stop sets it to null; the QuartzScheduler property then asks the
        /// factory for a scheduler again on its next use.
        /// </summary>
        private IScheduler _quartzScheduler;
        private readonly ISchedulerFactory _schedulerFactory;
        private readonly IServerAndDatabaseCollector _serverAndDatabaseCollector;
        private readonly IBackupPrerequisitesEstablisher _backupPrerequisitesEstablisher;
        private readonly IDatabaseBackupJobFactory _backupJobFactory;

        private readonly ILog _log = LogManager.GetLogger<MaintenanceWorker>();
        /// <summary>
        /// _running becomes true only after scheduling has finished without throwing.
        /// </summary>
        private bool _running = false;
        private bool _starting = false;
        private bool _shutingDown = false;
        private readonly ISqlMaintenanceSettingsExceptionsConverter _sqlMaintenanceSettingsExceptionsConverter;

        public MaintenanceWorker(ISqlMaintenanceSettingsManager sqlSettingsManager, ISchedulerFactory schedulerFactory,
            IServerAndDatabaseCollector serverAndDatabaseCollector, IBackupPrerequisitesEstablisher backupPrerequisitesEstablisher,
            IDatabaseBackupJobFactory backupJobFactory, ISqlMaintenanceSettingsExceptionsConverter sqlMaintenanceSettingsExceptionsConverter)
        {
            _sqlSettingsManager = sqlSettingsManager;
            _schedulerFactory = schedulerFactory;
            _serverAndDatabaseCollector = serverAndDatabaseCollector;
            _backupPrerequisitesEstablisher = backupPrerequisitesEstablisher;
            _backupJobFactory = backupJobFactory;
            _sqlMaintenanceSettingsExceptionsConverter = sqlMaintenanceSettingsExceptionsConverter;

            _jobDataMap = new JobDataMap();
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MaintenanceWorker()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // When called from the finalizer nothing happens; only an explicit Dispose stops the
            // jobs.
            if (!disposing)
                return;
            Stop();
            _quartzScheduler = null;
        }

        #endregion

        private async Task<IScheduler> CreateQuartzScheduler()
        {
            return await _schedulerFactory.GetScheduler();
        }

        public void Start()
        {

            var settings = _sqlSettingsManager.GetSettings();

            try
            {
                // If conversion or saving throws, the error is logged and settings keeps the value
                // loaded first, so Start goes on with the unconverted settings.
                var convertedSettings = _sqlMaintenanceSettingsExceptionsConverter.ConvertExceptionSettings(settings,
                      _serverAndDatabaseCollector.GetConnectionsWithAdditionalInfos());

                _sqlSettingsManager.SaveSettings(convertedSettings);

                settings = convertedSettings;
            }
            catch (Exception e)
            {
                _log.Error(m => m("Fehler beim Konvertieren der Backup Settings"), e);
            }

            _log.Info(m => m("Sql backups enabled: {0}", settings.BackupEnabled));

            // Disabled backups return before the running check, so jobs that are already running
            // are not stopped here.
            if (!settings.BackupEnabled) return;

            WaitForPendingStateFinished();

            if (_running)
                return;


            _starting = true;
            try
            {
                _log.Info(m => m("Schedule SQL-Server backup jobs..."));
                ScheduleMaintenanceJobs();
            }
            finally
            {
                // Resetting in finally keeps waiters from polling forever if scheduling throws;
                // _running then stays false, so a later Start tries again.
                _starting = false;
            }

            _running = true;
            _log.Info(m => m("Backup jobs for Sql-Server scheduled successfully."));
        }

        public void Stop()
        {
            WaitForPendingStateFinished();

            // Calling Stop on a worker that never started, or has already stopped, does nothing.
            if (!_running) return;

            _log.Info(m => m("Shutdown scheduled backup jobs for Sql-Server..."));
            _shutingDown = true;

            // The scheduler is shut down, then cleared, then the reference is dropped.
            _quartzScheduler?.Shutdown();
            _quartzScheduler?.Clear();
            _quartzScheduler = null;
            _jobDataMap.Clear();

            _shutingDown = false;
            _running = false;
            _log.Info(m => m("Scheduled backup jobs for Sql-Server successfully shutdown."));
        }

        private void WaitForPendingStateFinished()
        {
            while (_starting || _shutingDown)
            {
                // Blocks the calling thread, checking the flags every 500 ms.
                Task.Delay(500).Wait();
            }
        }      

        public void Restart()
        {
            Stop();
            // Database preparation runs while no jobs are scheduled; RestartWithoutPrepare skips
            // this step.
            PrepareDatabases();
            Start();
        }

        public void RestartWithoutPrepare()
        {
            Stop();
            Start();
        }

        private IScheduler QuartzScheduler
        {
            get
            {
                if (_quartzScheduler != null)
                    return _quartzScheduler;
                // Blocks synchronously on the factory's asynchronous GetScheduler and caches the
                // result.
                _quartzScheduler = CreateQuartzScheduler().Result;
                return _quartzScheduler;
            }
        }

        private void LogAndScheduleBackupJob(IScheduler scheduler, string backupType, string cronScheduleStringForQuartz,
            JobDataMap jobDataMap)
        {
            // An empty or whitespace cron string means this backup type is not scheduled at all.
            if (string.IsNullOrWhiteSpace(cronScheduleStringForQuartz))
                return;

            _log.Info(m => m("Schedule backup type '{0}' with cronSchedule '{1}'...", backupType, cronScheduleStringForQuartz));
            scheduler.ScheduleBackupJob(backupType, cronScheduleStringForQuartz, jobDataMap);
        }

        public void PrepareDatabases()
        {
            try
            {
                // Errors are logged and not rethrown, so Restart still goes on to Start after a
                // failed preparation.
                _backupPrerequisitesEstablisher.PrepareDatabases("SyratoMaintenanceObjects");
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }
    }
}
