/*
 * Query typed to return a read-only list of ReportDate, carrying one OsaSellezoDto stored
 * unchecked in a get-only property.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetInstallReportsDatesQuery : IQuery<IReadOnlyList<ReportDate>>
    {
        public OsaSellezoDto OsaSellezoDto { get; }

        public GetInstallReportsDatesQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
