using Quartz;

namespace SYRATO.MssqlMaintenance.Backup
{
    /// <summary>
    /// The Quartz job behind the "Full", "Differential" and "TransactionLog" backup schedules.
    /// </summary>
    internal interface IDatabaseBackupJob : IJob
    {
    }
}
