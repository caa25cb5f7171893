/*
 * Declares loading and saving SqlMaintenanceSettings, and adding a database exception given a
 * connection string.
 */
namespace SYRATO.MssqlMaintenance.Common
{
    using SYRATO.MssqlMaintenance.Backup;

    public interface ISqlMaintenanceSettingsManager
    {
        SqlMaintenanceSettings GetSettings();

        void SaveSettings(SqlMaintenanceSettings settings);

        void AddDatabaseException(string connectionString);
    }
}
