/*
 * Query typed to return a read-only list of NetFramworkChartInformation, carrying a FilterDto
 * fixed at construction.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetNetFrameworkVersionChartDataQuery : IQuery<IReadOnlyList<NetFramworkChartInformation>>
    {
        /// <summary>
        /// No null check, so a null filter is stored as null.
        /// </summary>
        public FilterDto Filters { get; }

        public GetNetFrameworkVersionChartDataQuery(FilterDto filters)
        {
            Filters = filters;
        }
    }
}
