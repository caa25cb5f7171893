/*
 * Query typed to return a bool, carrying one OsaSellezoDto that the constructor stores unchecked
 * in a get-only property.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomersUpdateAuthorizedStatusQuery : IQuery<bool>
    {
        public OsaSellezoDto OsaSellezo { get; }

        public GetCustomersUpdateAuthorizedStatusQuery(OsaSellezoDto osaSellezo)
        {
            OsaSellezo = osaSellezo;
        }
    }
}
