using Quartz.Spi;

namespace SYRATO.MssqlMaintenance.Backup
{
    /// <summary>
    /// Lets the scheduler take its backup jobs from the container.
    /// </summary>
    internal interface IDatabaseBackupJobFactory : IJobFactory
    {
    }
}
