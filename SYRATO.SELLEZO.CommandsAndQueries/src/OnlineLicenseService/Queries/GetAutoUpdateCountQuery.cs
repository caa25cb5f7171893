/*
 * Parameterless query whose declared result is an int.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetAutoUpdateCountQuery : IQuery<int>
    {
    }
}
