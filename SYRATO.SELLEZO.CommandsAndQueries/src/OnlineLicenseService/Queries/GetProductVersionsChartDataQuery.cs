/*
 * Query typed to return a read-only list of ChartInformation, carrying a FilterDto.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetProductVersionsChartDataQuery : IQuery<IReadOnlyList<ChartInformation>>
    {
        /// <summary>
        /// Has a public setter, so the filter can be swapped after construction.
        /// </summary>
        public FilterDto Filters { get; set; }

        public GetProductVersionsChartDataQuery(FilterDto filters)
        {
            Filters = filters;
        }
    }
}
