/*
 * CQRS query that sends one customer id, fixed at construction, and expects a single string back.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetGcsFirmennummerByCustomerIdQuery : IQuery<string>
    {
        public int CustomerId { get; }

        public GetGcsFirmennummerByCustomerIdQuery(int customerId)
        {
            CustomerId = customerId;
        }
    }
}
