/*
 * Declares mapping in both directions between SqlMaintenanceSettings and
 * SqlMaintenanceSettingsDto.
 */
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public interface ISqlMaintenanceSettingsMapper
    {
        SqlMaintenanceSettingsDto MapSettingsToDto(SqlMaintenanceSettings settings);

        SqlMaintenanceSettings MapSettingsDtoToSettings(SqlMaintenanceSettingsDto settings);
    }
}
