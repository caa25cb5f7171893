/*
 * Query typed to return a sequence of RegistrationDto, filtered by a product string that the
 * constructor stores unchecked.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByProductQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        public string Product { get; }

        public GetRegistrationsByProductQuery(string product)
        {
            Product = product;
        }
    }
}
