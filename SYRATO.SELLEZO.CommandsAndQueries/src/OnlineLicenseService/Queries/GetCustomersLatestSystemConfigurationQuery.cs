/*
 * Query typed to return a string, carrying one OsaSellezoDto that the constructor stores without a
 * null check and exposes read-only.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomersLatestSystemConfigurationQuery : IQuery<string>
    {
        public OsaSellezoDto OsaSellezo { get; }

        public GetCustomersLatestSystemConfigurationQuery(OsaSellezoDto osaSellezo)
        {
            OsaSellezo = osaSellezo;
        }
    }
}
