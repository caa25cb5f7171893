/*
 * CQRS query that carries a read-only list of PmtIds and returns a read-only list of EvsaNexDto.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetCountryFlagByAddressIdQuery : IQuery<IReadOnlyList<EvsaNexDto>>
    {
        public IReadOnlyList<int> PmtIds { get; }

        public GetCountryFlagByAddressIdQuery(IReadOnlyList<int> pmtIds)
        {
            // The list reference is stored as passed, with no null or empty check.
            PmtIds = pmtIds;
        }
    }
}
