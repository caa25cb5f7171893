/*
 * Query typed to return a read-only list of OsInformation, carrying a FilterDto.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetOsChartDataQuery : IQuery<IReadOnlyList<OsInformation>>
    {
        /// <summary>
        /// Publicly settable, so the filter can be replaced after construction.
        /// </summary>
        public FilterDto Filters { get; set; }

        public GetOsChartDataQuery(FilterDto filters)
        {
            Filters = filters;
        }
    }
}
