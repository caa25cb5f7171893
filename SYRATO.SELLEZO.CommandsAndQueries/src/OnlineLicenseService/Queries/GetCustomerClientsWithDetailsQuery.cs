/*
 * Query typed to return a sequence of CustomerClientDto for one OsaSellezoDto held in a get-only
 * property; it matches GetCustomerClientsQuery in shape and differs only by type.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerClientsWithDetailsQuery : IQuery<IEnumerable<CustomerClientDto>>
    {
        public OsaSellezoDto OsaSellezo { get; }

        public GetCustomerClientsWithDetailsQuery(OsaSellezoDto osaSellezo)
        {
            OsaSellezo = osaSellezo;
        }
    }
}
