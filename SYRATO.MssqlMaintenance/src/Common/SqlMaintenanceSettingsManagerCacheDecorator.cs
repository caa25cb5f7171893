/*
 * Caches the settings returned by the wrapped manager in memory after the first read, and passes
 * writes through to it. Every save or exception add clears the cache, so the next GetSettings call
 * reads the stored settings again.
 */
using Common.Logging;
using SYRATO.MssqlMaintenance.Backup;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlMaintenanceSettingsManagerCacheDecorator : ISqlMaintenanceSettingsManager
    {
        private readonly ISqlMaintenanceSettingsManager _sqlMaintenanceSettingsManagerCore;
        private SqlMaintenanceSettings _sqlMaintenanceSettings;
        private readonly ILog _log = LogManager.GetLogger<SqlMaintenanceSettingsManagerCacheDecorator>();
        public SqlMaintenanceSettingsManagerCacheDecorator(ISqlMaintenanceSettingsManager sqlMaintenanceSettingsManagerCore)
        {
            _sqlMaintenanceSettingsManagerCore = sqlMaintenanceSettingsManagerCore;
        }

        public SqlMaintenanceSettings GetSettings()
        {
            _log.Trace(m => m("SqlMaintenanceSettings requested."));
            // Only a non-null result is kept; if the wrapped manager returned null, the next call
            // would ask it again.
            return _sqlMaintenanceSettings ?? (_sqlMaintenanceSettings = _sqlMaintenanceSettingsManagerCore.GetSettings());
        }

        public void SaveSettings(SqlMaintenanceSettings settings)
        {
            _log.Trace(m => m("Save SqlMaintenanceSettings"));
            _sqlMaintenanceSettingsManagerCore.SaveSettings(settings);
            _sqlMaintenanceSettings = null;
        }

        public void AddDatabaseException(string connectionString)
        {
            _sqlMaintenanceSettingsManagerCore.AddDatabaseException(connectionString);
            _sqlMaintenanceSettings = null;
        }
    }
}
