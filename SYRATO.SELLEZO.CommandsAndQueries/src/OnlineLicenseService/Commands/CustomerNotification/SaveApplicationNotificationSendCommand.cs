/*
 * Command message pairing a customer number with an ApplicationNotificationSend value, both filled
 * in by the constructor.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands.CustomerNotification
{
    public class SaveApplicationNotificationSendCommand : ICommand
    {
        public int CustomerNumber { get; set; }

        public ApplicationNotificationSend ApplicationNotificationSend { get; set; }

        /// <summary>
        /// Both properties have public setters, so either value can be replaced after construction;
        /// the notification argument is stored without a null check.
        /// </summary>
        public SaveApplicationNotificationSendCommand(int customerNumber, ApplicationNotificationSend applicationNotificationSend)
        {
            CustomerNumber = customerNumber;
            ApplicationNotificationSend = applicationNotificationSend;
        }
    }
}
