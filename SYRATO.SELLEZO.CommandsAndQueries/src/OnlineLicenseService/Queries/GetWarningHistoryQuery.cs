/*
 * Parameterless CQRS query whose handler returns a read-only list of WarningHistory entries.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public  class GetWarningHistoryQuery : IQuery<IReadOnlyList<WarningHistory>>
    {
    }
}
