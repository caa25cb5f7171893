/*
 * Rebuilds maintenance settings so that database exceptions with revision 0 carry the host name
 * known for their host and instance among the defined connections, leaving every other setting
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.MssqlMaintenance.Backup;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlMaintenanceSettingsExceptionsConverter : ISqlMaintenanceSettingsExceptionsConverter
    {
        /// <summary>
        /// Exceptions with a nonzero revision are copied unchanged and come first, followed by the
        /// revision-0 ones in their original order. A revision-0 exception is recreated with the
        /// connection's Hostname when some connection's DnsHostAndInstance equals its
        /// HostAndInstance ignoring case. It is kept as is when there is no match or the host name
        /// is blank.
        /// </summary>
        public SqlMaintenanceSettings ConvertExceptionSettings(SqlMaintenanceSettings setting,
            IReadOnlyList<DbConnectionsWithAdditionalInfo> allDefinedDatabaseConnections)
        {
            var exceptions = new List<SqlDatabaseInformation>();
            exceptions.AddRange(setting.DatabaseExceptions.Where(x => x.Revision != 0));
            var exceptionsWithoutRevision =
                setting.DatabaseExceptions.Where(settingDatabaseException => settingDatabaseException.Revision == 0);
            foreach (var settingDatabaseException in exceptionsWithoutRevision)
            {
                var hostName = allDefinedDatabaseConnections.FirstOrDefault(x =>
                    x.DnsHostAndInstance.Equals(settingDatabaseException.HostAndInstance,
                        StringComparison.CurrentCultureIgnoreCase))?.Hostname;
                exceptions.Add(
                    string.IsNullOrWhiteSpace(hostName)
                        ? settingDatabaseException
                        : SqlDatabaseInformation.Create(hostName, settingDatabaseException.Instance,
                            settingDatabaseException.DatabaseName, settingDatabaseException.RecoveryModel));
            }

            return SqlMaintenanceSettings.Create(
                setting.BackupEnabled,
                setting.FullBackupPattern,
                setting.DifferentialBackupPattern,
                setting.BackupLogPattern,
                setting.Signalisation,
                exceptions,
                setting.CleanupTimeWeeks,
                setting.CommandTimeout,
                setting.BackupInformations);
        }
    }
}
