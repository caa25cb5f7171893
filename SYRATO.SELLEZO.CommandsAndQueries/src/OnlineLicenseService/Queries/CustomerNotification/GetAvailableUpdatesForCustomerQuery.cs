/*
 * CQRS query for a read-only list of AvailableUpdatesForCustomer belonging to one customer number.
 * The constructor sets that number, and its public setter lets callers overwrite it later.
 */
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries.CustomerNotification
{
    public class GetAvailableUpdatesForCustomerQuery : IQuery<IReadOnlyList<AvailableUpdatesForCustomer>>
    {
        public int CustomerNumber { get; set; }

        public GetAvailableUpdatesForCustomerQuery(int customerNumber)
        {
            CustomerNumber = customerNumber;
        }
    }
}
