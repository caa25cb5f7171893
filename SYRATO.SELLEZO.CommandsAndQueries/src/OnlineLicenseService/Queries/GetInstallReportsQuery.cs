/*
 * Query typed to return a read-only list of InstallReportData, carrying one OsaSellezoIdWithDate
 * value fixed after construction; GetCustomerSystemInfoByDateQuery takes the same input type.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetInstallReportsQuery : IQuery<IReadOnlyList<InstallReportData>>
    {
        public OsaSellezoIdWithDate OsaSellezoIdWithDate { get; }

        public GetInstallReportsQuery(OsaSellezoIdWithDate osaSellezoIdWithDate)
        {
            OsaSellezoIdWithDate = osaSellezoIdWithDate;
        }
    }
}
