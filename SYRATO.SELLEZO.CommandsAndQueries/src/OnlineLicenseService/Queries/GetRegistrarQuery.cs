/*
 * Query typed to return a RegistrarDto, carrying one OsaSellezoCustomerIds value fixed at
 * construction; GetSimilarRegistrationsQuery takes the same input type.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrarQuery : IQuery<RegistrarDto>
    {
        public OsaSellezoCustomerIds CustomerIds { get; }

        public GetRegistrarQuery(OsaSellezoCustomerIds customerIds)
        {
            CustomerIds = customerIds;
        }
    }
}
