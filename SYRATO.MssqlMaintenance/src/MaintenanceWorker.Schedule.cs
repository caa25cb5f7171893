using System.Linq;
using SYRATO.MssqlMaintenance.Enums;
using SYRATO.MssqlMaintenance.Extensions;

namespace SYRATO.MssqlMaintenance
{
    internal partial class MaintenanceWorker
    {
        /// <summary>
        /// Fills the shared job data with every instance that has a sysadmin connection and its
        /// databases, then schedules one job per backup type from the saved patterns and starts the
        /// scheduler.
        /// </summary>
        private void ScheduleMaintenanceJobs()
        {
            var settings = _sqlSettingsManager.GetSettings();
            var instances = _serverAndDatabaseCollector.GetAllDefinedDatabaseConnectionsWithoutExceptions()
                .Where(x => !string.IsNullOrWhiteSpace(x.SysAdminConnectionToHost)).ToList();

            _jobDataMap.SetMaintenanceDatabaseName("SyratoMaintenanceObjects");
            // The job reads the instance list back as List<string>.
            _jobDataMap.AddServerInstances(instances.Select(x => x.HostAndInstance).Distinct().ToList());
            instances.ForEach(_jobDataMap.AddInstanceInfo);

            var scheduler = QuartzScheduler;
            scheduler.JobFactory = _backupJobFactory;

            LogAndScheduleBackupJob(scheduler, DatabaseBackupType.Full.ToString(), settings.FullBackupPattern.ToCronScheduleStringForQuartz(), _jobDataMap);
            LogAndScheduleBackupJob(scheduler, DatabaseBackupType.Differential.ToString(), settings.DifferentialBackupPattern.ToCronScheduleStringForQuartz(), _jobDataMap);
            LogAndScheduleBackupJob(scheduler, DatabaseBackupType.TransactionLog.ToString(), settings.BackupLogPattern.ToCronScheduleStringForQuartz(), _jobDataMap);

            scheduler.Start().Wait();
        }
    }
}
