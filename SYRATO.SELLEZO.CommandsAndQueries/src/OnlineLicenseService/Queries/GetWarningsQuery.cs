/*
 * Parameterless CQRS query whose handler returns a read-only list of Warning objects.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public  class GetWarningsQuery : IQuery<IReadOnlyList<Warning>>
    {
    }
}
