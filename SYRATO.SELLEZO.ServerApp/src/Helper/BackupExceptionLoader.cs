using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.Helper
{
    public static class BackupExceptionLoader
    {
        /// <summary>
        /// All configured databases for the exception table: a database listed in the saved
        /// exceptions (same host, instance and name) is not backed up, every other one is.
        /// </summary>
        public static SqlDatabaseInformationViewModel[] GetExceptions(List<SqlDatabaseInformationDto> databases,
            List<SqlDatabaseInformationDto> exceptions)
        {
            exceptions = exceptions ?? new List<SqlDatabaseInformationDto>();

            return (databases ?? new List<SqlDatabaseInformationDto>())
                .Select(database => new SqlDatabaseInformationViewModel
                {
                    DatabaseName = database.DatabaseName,
                    Instance = database.Instance,
                    Hostname = database.Hostname,
                    MakeBackup = !exceptions.Any(x => IsSame(x, database)),
                    Selectable = true,
                    RecoveryModel = GetRecoveryModelName(database.RecoveryModel)
                }).ToArray();
        }

        private static bool IsSame(SqlDatabaseInformationDto a, SqlDatabaseInformationDto b)
        {
            return string.Equals(a.DatabaseName, b.DatabaseName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(a.Instance ?? string.Empty, b.Instance ?? string.Empty, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(a.Hostname, b.Hostname, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>sys.databases.recovery_model: 1 full, 2 bulk-logged, 3 simple.</summary>
        private static string GetRecoveryModelName(int recoveryModel)
        {
            switch (recoveryModel)
            {
                case 1:
                    return "Vollständig";
                case 2:
                    return "Massenprotokolliert";
                case 3:
                    return "Einfach";
                default:
                    return string.Empty;
            }
        }
    }
}
