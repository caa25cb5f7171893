/*
 * Declares a conversion that takes settings plus every defined connection and returns a
 * SqlMaintenanceSettings value.
 */
using System.Collections.Generic;
using SYRATO.MssqlMaintenance.Backup;

namespace SYRATO.MssqlMaintenance.Common
{
    public interface ISqlMaintenanceSettingsExceptionsConverter
    {
        SqlMaintenanceSettings ConvertExceptionSettings(SqlMaintenanceSettings setting, IReadOnlyList<DbConnectionsWithAdditionalInfo> allDefinedDatabaseConnections);
    }
}
