/*
 * CQRS query that takes customer numbers, a fragment size and a filter string, and returns a
 * read-only list of ints.
 */
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetCustomersByGroupsQuery : IQuery<IReadOnlyList<int>>
    {
        public IReadOnlyList<int> CustomerNumbers { get; }
        public int FragmentSize { get; }
        public string FilterToUse { get; }

        /// <summary>
        /// None of the three arguments is validated here, so a zero or negative fragment size or a
        /// null filter is stored unchanged.
        /// </summary>
        public GetCustomersByGroupsQuery(IReadOnlyList<int> customerNumbers, int fragmentSize, string  filterToUse)
        {
            CustomerNumbers = customerNumbers;
            FragmentSize = fragmentSize;
            FilterToUse = filterToUse;
        }
    }
}
