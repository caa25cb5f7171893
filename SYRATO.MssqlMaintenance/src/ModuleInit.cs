/*
 * Registers this module's maintenance and backup services in a Simple Injector container when a
 * host discovers the module through MEF and calls Initialize. Every service is registered as a
 * singleton. Resolving the settings manager yields its caching decorator wrapped around the plain
 * manager. Quartz scheduling comes from a thin factory that forwards each call to a default
 * StdSchedulerFactory.
 */
using SYRATO.ModuleLoader_;
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.MssqlMaintenance.Common;
using Quartz;
using Quartz.Impl;
using SimpleInjector;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace SYRATO.MssqlMaintenance
{
    /// <summary>
    /// The MEF export lets a host find this class by the IModuleInit contract alone.
    /// </summary>
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IMaintenanceWorker, MaintenanceWorker>(Lifestyle.Singleton);

            container.RegisterSingleton<ISqlMaintenanceSettingsManager, SqlMaintenanceSettingsManager>();
            // Applied after the registration it wraps, so consumers asking for
            // ISqlMaintenanceSettingsManager receive the cache decorator, which gets the plain
            // manager as its inner instance.
            container.RegisterDecorator<ISqlMaintenanceSettingsManager, SqlMaintenanceSettingsManagerCacheDecorator>(Lifestyle.Singleton);
            container.RegisterSingleton<IServerAndDatabaseCollector, ServerAndDatabaseCollector>();
            container.RegisterSingleton<ISchedulerFactory, MyStdSchedulerFactory>();
            // BackupHandler backs both IBackupPrerequisitesEstablisher and IBackupHandler.
            container.RegisterSingleton<IBackupPrerequisitesEstablisher, BackupHandler>();
            container.RegisterSingleton<IBackupHandler, BackupHandler>();
            container.RegisterSingleton<IDatabaseBackupJob, DatabaseBackupJob>();
            container.RegisterSingleton<IDatabaseBackupJobFactory, DatabaseBackupJobFactory>();
            container.RegisterSingleton<ILoggingHandler, LoggingHandler>();
            container.RegisterSingleton<ISqlMaintenanceSettingsMapper, SqlMaintenanceSettingsMapper>();
            container.RegisterSingleton<ISqlMaintenanceInformationManager, SqlMaintenanceInformationManager>();
            container.RegisterSingleton<ISqlMaintenanceFunctions, SqlMaintenanceFunctions>();
            container.RegisterSingleton<ISqlMaintenanceSettingsExceptionsConverter, SqlMaintenanceSettingsExceptionsConverter>();
        }
    }

    /// <summary>
    /// Gives the container a single public parameterless constructor to build, which Simple
    /// Injector needs to auto-wire the type; StdSchedulerFactory exposes more than one constructor.
    /// </summary>
    internal class MyStdSchedulerFactory : ISchedulerFactory
    {
        private readonly ISchedulerFactory _schedulerFactory;

        public MyStdSchedulerFactory()
        {
            // Uses Quartz's default configuration, since no properties are passed.
            _schedulerFactory = new StdSchedulerFactory();
        }

        public Task<IReadOnlyList<IScheduler>> GetAllSchedulers(CancellationToken cancellationToken = default)
        {
            return _schedulerFactory.GetAllSchedulers(cancellationToken);
        }

        public Task<IScheduler> GetScheduler(CancellationToken cancellationToken = default)
        {
            return _schedulerFactory.GetScheduler(cancellationToken);
        }

        public Task<IScheduler> GetScheduler(string schedName, CancellationToken cancellationToken = default)
        {
            return _schedulerFactory.GetScheduler(schedName, cancellationToken);
        }
    }
}
