/*
 * Parameterless CQRS query; its only content is its result type, a sequence of
 * SyncUpdateRightsToOlsData.
 */
using System.Collections.Generic;
using SYRATO.OlsSyncClient.SharedContracts.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetAllUpdatePermissionsQuery : IQuery<IEnumerable<SyncUpdateRightsToOlsData>>
    {
    }
}
