/*
 * Declares four lookups that return SQL instance information, connection information, or
 * connections with additional information. Where the data comes from is left to implementations.
 */
using System.Collections.Generic;
using SYRATO.ConnectionInfoServiceShared.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public interface IServerAndDatabaseCollector
    {
        IReadOnlyList<SqlInstanceInformation> GetAllDefinedDatabaseConnectionsWithoutExceptions();

        List<SqlInstanceInformation> GetAllDefinedDatabaseConnections();

        IReadOnlyList<DbConnectionsWithAdditionalInfo> GetConnectionsWithAdditionalInfos();

        List<ConnectionInfo> GetAllDefinedDefaultSyratoDatabaseConnections();
    }
}
