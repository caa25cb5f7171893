/*
 * Quartz job that runs one kind of backup on every configured server instance. The kind comes from
 * the job key name, and the instances and their settings come from the merged job data map. One
 * BackupParameter is built per instance and passed to the injected IBackupHandler on parallel
 * tasks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SYRATO.MssqlMaintenance.Enums;
using SYRATO.MssqlMaintenance.Extensions;
using Quartz;

namespace SYRATO.MssqlMaintenance.Backup
{
    /// <summary>
    /// Quartz does not start this job detail again while an earlier execution is still running.
    /// </summary>
    [DisallowConcurrentExecution]
    internal class DatabaseBackupJob : IDatabaseBackupJob
    {
        private readonly IBackupHandler _backupHandler;

        public DatabaseBackupJob(IBackupHandler backupHandler)
        {
            _backupHandler = backupHandler;
        }

        public Task Execute(IJobExecutionContext context)
        {
            // A key named "Full" gives Full. A name that does not parse, or that parses to
            // NotSpecified, ends the run without doing anything.
            if (!Enum.TryParse(context.JobDetail.Key.Name, out DatabaseBackupType backupType) || backupType == DatabaseBackupType.NotSpecified)
            {
                return Task.CompletedTask;
            }
            var mergedJobDataMap = context.MergedJobDataMap;
            var serverInstances = mergedJobDataMap.GetServerInstances();
            var maintenanceDatabase = mergedJobDataMap.GetMaintenanceDatabaseName();

            // ToList runs every Create before any task starts, so one failed check stops the run
            // before any backup has begun. backupPath is left null here.
            var backupParameters = serverInstances.Select(x => BackupParameter.Create(mergedJobDataMap.GetAdminConnection(x), maintenanceDatabase, backupType, mergedJobDataMap.GetDatabasesToMaintain(x))).ToList();
            return Task.WhenAll(backupParameters.Select(instance =>
            {
                // Each instance backs up on its own task; the returned task completes when
                // all of them do and carries their exceptions to Quartz.
                return Task.Run(() =>
                {
                    this._backupHandler.BackupDatabases(instance);
                });
            }));
        }
    }
}
