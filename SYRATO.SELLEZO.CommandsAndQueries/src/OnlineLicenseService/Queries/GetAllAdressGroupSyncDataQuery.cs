/*
 * Parameterless query typed to return a read-only list of SyncSellezoAdressGroupToPmtData; it
 * carries no inputs.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.OlsSyncClient.SharedContracts.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetAllAdressGroupSyncDataQuery : IQuery<IReadOnlyList<SyncSellezoAdressGroupToPmtData>>
    {
    }
}
