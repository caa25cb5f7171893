/*
 * Command message wrapping one CustomerNotificationSettings value given at construction.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands.CustomerNotification
{
    public class SaveCustomerNotificationSettingsCommand : ICommand
    {
        /// <summary>
        /// Has a public setter, so the instance is mutable; the constructor stores its argument as
        /// given, null included.
        /// </summary>
        public CustomerNotificationSettings CustomerNotificationSettings { get; set; }

        public SaveCustomerNotificationSettingsCommand(CustomerNotificationSettings customerNotificationSettings)
        {
            CustomerNotificationSettings = customerNotificationSettings;
        }
    }
}
