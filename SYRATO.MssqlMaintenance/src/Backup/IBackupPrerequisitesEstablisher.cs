/*
 * Declares one preparation step that takes the maintenance database's name.
 */
namespace SYRATO.MssqlMaintenance.Backup
{
    internal interface IBackupPrerequisitesEstablisher
    {
        void PrepareDatabases(string maintenanceDbName);
    }
}
