/*
 * Query typed to return a ReleaseLevel, carrying one OsaSellezoDto held in a get-only property;
 * the constructor makes no null check.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerReleaseLevelQuery : IQuery<ReleaseLevel>
    {
        public OsaSellezoDto OsaSellezoDto { get; }

        public GetCustomerReleaseLevelQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
