/*
 * Declares two reads: maintenance information records and the configured database records, each
 * returned as an enumerable sequence.
 */
using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public interface ISqlMaintenanceInformationManager
    {
        IEnumerable<SqlMaintenanceInformation> GetDatabaseInformation();

        IEnumerable<SqlDatabaseInformation> GetAllConfiguredDatabases();
    }
}
