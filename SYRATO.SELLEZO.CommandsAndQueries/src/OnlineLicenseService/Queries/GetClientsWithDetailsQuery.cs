/*
 * Parameterless query typed to return a sequence of CustomerClientDto; unlike the similar client
 * queries it takes no OsaSellezoDto.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetClientsWithDetailsQuery : IQuery<IEnumerable<CustomerClientDto>>
    {
    }
}
