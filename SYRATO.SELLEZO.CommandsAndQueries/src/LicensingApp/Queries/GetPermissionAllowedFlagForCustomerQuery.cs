/*
 * CQRS query that asks for a single bool about one customer number, which is fixed at
 * construction.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetPermissionAllowedFlagForCustomerQuery : IQuery<bool>
    {
        public int CustomerNumber { get; }

        public GetPermissionAllowedFlagForCustomerQuery(int customerNumber)
        {
            CustomerNumber = customerNumber;
        }
    }
}
