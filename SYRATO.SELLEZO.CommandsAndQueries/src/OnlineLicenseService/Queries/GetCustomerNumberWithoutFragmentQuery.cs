/*
 * Parameterless query typed to return a read-only list of int values.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerNumberWithoutFragmentQuery : IQuery<IReadOnlyList<int>>
    {
    }
}
