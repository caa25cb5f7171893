/*
 * CQRS query that asks for EvsaNexDto records of one customer. The constructor argument is named
 * customerId and is stored in CustomerId.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetEvsaNexByCustomerNumberQuery : IQuery<IEnumerable<EvsaNexDto>>
    {
        public int CustomerId { get; }

        public GetEvsaNexByCustomerNumberQuery(int customerId)
        {
            CustomerId = customerId;
        }
    }
}
