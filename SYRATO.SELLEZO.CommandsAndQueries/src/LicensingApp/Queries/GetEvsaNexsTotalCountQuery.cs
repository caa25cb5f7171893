/*
 * Parameterless CQRS query whose handler returns a single int count.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetEvsaNexsTotalCountQuery : IQuery<int>
    {
    }
}
