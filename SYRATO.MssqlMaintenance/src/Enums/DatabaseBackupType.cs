/*
 * Backup kinds; DatabaseBackupJob parses its job key name into one of these.
 */
namespace SYRATO.MssqlMaintenance.Enums
{
    internal enum DatabaseBackupType
    {
        NotSpecified = 0,

        Full = 1,

        Differential = 2,

        TransactionLog = 3,
    }
}
