/*
 * Query typed to return a read-only list of ChartInformation, carrying a FilterDto stored
 * unchecked in a get-only property.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetSoftwareChartDataQuery : IQuery<IReadOnlyList<ChartInformation>>
    {
        public FilterDto Filters { get; }

        public GetSoftwareChartDataQuery(FilterDto filters)
        {
            Filters = filters;
        }
    }
}
