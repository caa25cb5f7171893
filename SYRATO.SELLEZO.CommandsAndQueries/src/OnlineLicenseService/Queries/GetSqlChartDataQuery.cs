/*
 * CQRS query that returns a read-only list of SqlServerInfo, narrowed by a FilterDto.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetSqlChartDataQuery : IQuery<IReadOnlyList<SqlServerInfo>>
    {
        /// <summary>
        /// The property is named Filters, while the constructor parameter is filterDto. Its public
        /// setter lets callers replace the filter after construction.
        /// </summary>
        public FilterDto Filters { get; set; }

        public GetSqlChartDataQuery(FilterDto filterDto)
        {
            Filters = filterDto;
        }
    }
}
