/*
 * CQRS query for a read-only list of ApplicationNotificationSend belonging to one customer number.
 * The constructor sets that number, but its public setter lets callers change it afterward.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries.CustomerNotification
{
    public class GetApplicationNotificationSendQuery : IQuery<IReadOnlyList<ApplicationNotificationSend>>
    {
        public int CustomerNumber { get; set; }

        public GetApplicationNotificationSendQuery(int customerNumber)
        {
            CustomerNumber = customerNumber;
        }
    }
}
