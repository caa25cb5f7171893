/*
 * Declares three operations: switching a database's recovery model to simple, sending backup
 * information to Ols, and checking update readiness.
 */
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public interface ISqlMaintenanceFunctions
    {
        void SwitchRecoveryModelToSimple(SqlDatabaseInformation sqlDatabaseInformation);

        void SendSqlDatabaseBackupInformationsToOls();

        SqlUpdateReadyDto CheckDatabasesUpdateReady();
    }
}
