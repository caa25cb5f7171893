/*
 * CQRS query that takes a list of customer numbers and returns a list of int-bool tuples.
 */
using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries.CustomerNotification
{
    public class GetUpdatePermissionsQuery : IQuery<List<Tuple<int, bool>>>
    {
        /// <summary>
        /// The mutable List is held by reference, so changes made to it after construction change
        /// what the query carries.
        /// </summary>
        public List<int> CustomerNumbers { get; set; }

        public GetUpdatePermissionsQuery(List<int> customerNumbers)
        {
            CustomerNumbers = customerNumbers;
        }
    }
}
