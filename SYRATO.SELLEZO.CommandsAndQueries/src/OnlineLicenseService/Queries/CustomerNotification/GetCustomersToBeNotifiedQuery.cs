/*
 * CQRS query that returns a read-only list of ints, limited by a MaxNumber set at construction.
 */
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries.CustomerNotification
{
    public class GetCustomersToBeNotifiedQuery : IQuery<IReadOnlyList<int>>
    {
        /// <summary>
        /// No range check is made, so zero or negative values are stored as given.
        /// </summary>
        public int MaxNumber { get; set; }

        public GetCustomersToBeNotifiedQuery(int maxNumber)
        {
            MaxNumber = maxNumber;
        }
    }
}
