/*
 * CQRS query whose handler returns a single CustomerNotificationSettings object for the customer
 * number given to the constructor. That number stays writable through its public setter.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries.CustomerNotification
{
    public class GetCustomerNotificationSettingsQuery : IQuery<CustomerNotificationSettings>
    {
        public int CustomerNumber { get; set; }

        public GetCustomerNotificationSettingsQuery(int customerNumber)
        {
            CustomerNumber = customerNumber;
        }
    }
}
