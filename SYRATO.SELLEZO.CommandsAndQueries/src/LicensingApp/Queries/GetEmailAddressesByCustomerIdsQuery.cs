/*
 * CQRS query that carries customer numbers and returns a read-only list of CustomerWithEmail. The
 * list is stored by reference, so changes made to a mutable list behind it remain visible.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetEmailAddressesByCustomerIdsQuery : IQuery<IReadOnlyList<CustomerWithEmail>>
    {
        public IReadOnlyList<int> CustomerNumbers { get; }

        public GetEmailAddressesByCustomerIdsQuery(IReadOnlyList<int> customerNumbers)
        {
            CustomerNumbers = customerNumbers;
        }
    }
}
