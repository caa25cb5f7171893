/*
 * Query typed to return a string, carrying one OsaSellezoIdWithDate value set by the constructor
 * and read-only afterward; GetInstallReportsQuery takes the same input type.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerSystemInfoByDateQuery : IQuery<string>
    {
        public OsaSellezoIdWithDate OsaSellezoIdWithDate { get; }

        public GetCustomerSystemInfoByDateQuery(OsaSellezoIdWithDate osaSellezoIdWithDate)
        {
            OsaSellezoIdWithDate = osaSellezoIdWithDate;
        }
    }
}
