/*
 * Declares start, stop and restart control plus a separate database preparation step.
 */
namespace SYRATO.MssqlMaintenance
{
    public interface IMaintenanceWorker
    {
        void Start();

        void Stop();

        void Restart();

        void RestartWithoutPrepare();

        void PrepareDatabases();
    }
}
