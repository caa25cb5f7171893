/*
 * Query typed to return a sequence of strings, carrying one query string that is stored as given,
 * null included.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetSoftwareSuggestionsQuery : IQuery<IEnumerable<string>>
    {
        public string Query { get; }

        public GetSoftwareSuggestionsQuery(string query)
        {
            Query = query;
        }
    }
}
