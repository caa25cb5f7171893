/*
 * CQRS query that carries a set of additional customer numbers and asks for the matching
 * EvsaNexDto results as a sequence.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetAdditionalAddressesByAdditionalCustomerNumbersQuery : IQuery<IEnumerable<EvsaNexDto>>
    {
        public GetAdditionalAddressesByAdditionalCustomerNumbersQuery(IEnumerable<int> additionalCustomerNumbers)
        {
            // The sequence reference is kept as passed, so a deferred enumerable is evaluated only
            // when a handler iterates it.
            AdditionalCustomerNumbers = additionalCustomerNumbers;
        }

        public IEnumerable<int> AdditionalCustomerNumbers { get; }
    }
}
