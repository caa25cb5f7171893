/*
 * Query typed to return a sequence of RegistrationDto, carrying one OsaSellezoCustomerIds value.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetSimilarRegistrationsQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        public OsaSellezoCustomerIds OsaSellezoCustomerIds { get; }

        /// <summary>
        /// Stored without a null check; the property is get-only, so the value is fixed after
        /// construction.
        /// </summary>
        public GetSimilarRegistrationsQuery(OsaSellezoCustomerIds osaSellezoCustomerIdsCustomerIds)
        {
            OsaSellezoCustomerIds = osaSellezoCustomerIdsCustomerIds;
        }
    }
}
