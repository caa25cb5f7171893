/*
 * Query typed to return a CustomerAcceptanceProtocolResponse, carrying DatatableSearchParams
 * supplied to the constructor.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetAllAcceptanceProtocolsQuery : IQuery<CustomerAcceptanceProtocolResponse>
    {
        public GetAllAcceptanceProtocolsQuery(DatatableSearchParams datatableSearchParams)
        {
            DatatableSearchParams = datatableSearchParams;
        }

        /// <summary>
        /// Get-only and assigned solely by the constructor above, which accepts null unchecked.
        /// </summary>
        public DatatableSearchParams DatatableSearchParams { get; }
    }
}
