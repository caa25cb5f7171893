/*
 * Query typed to return a read-only list of ChartInformation, carrying an optional FilterDto.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetProductsChartDataQuery : IQuery<IReadOnlyList<ChartInformation>>
    {
        public FilterDto Filters { get; }

        /// <summary>
        /// The parameter defaults to null, so calling the constructor with no argument leaves
        /// Filters null.
        /// </summary>
        public GetProductsChartDataQuery(FilterDto filters = null)
        {
            Filters = filters;
        }
    }
}
