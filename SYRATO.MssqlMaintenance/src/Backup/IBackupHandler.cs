/*
 * Declares backing up the databases that one BackupParameter describes.
 */
namespace SYRATO.MssqlMaintenance.Backup
{
    internal interface IBackupHandler
    {
        void BackupDatabases(BackupParameter backupParameter);
    }
}
