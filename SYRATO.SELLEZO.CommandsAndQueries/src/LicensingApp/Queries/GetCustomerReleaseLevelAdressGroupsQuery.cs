/*
 * Parameterless CQRS query; its handler returns a read-only list of CustomerWithAdressGroup.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetCustomerReleaseLevelAdressGroupsQuery : IQuery<IReadOnlyList<CustomerWithAdressGroup>>
    {
    }
}
