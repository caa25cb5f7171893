/*
 * Quartz job factory that resolves every job from the SimpleInjector container as
 * IDatabaseBackupJob, whatever trigger fired. ReturnJob does nothing with the job it is given.
 */
using Quartz;
using Quartz.Spi;
using SimpleInjector;

namespace SYRATO.MssqlMaintenance.Backup
{
    internal class DatabaseBackupJobFactory : IDatabaseBackupJobFactory
    {
        private readonly Container _container;

        public DatabaseBackupJobFactory(Container container)
        {
            _container = container;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            return _container.GetInstance<IDatabaseBackupJob>();
        }

        public void ReturnJob(IJob job)
        {
        }
    }
}
