/*
 * Command message wrapping one CustomerNotificationLastSent value given at construction.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands.CustomerNotification
{
    public class SaveCustomerNotificationLastSentCommand : ICommand
    {
        /// <summary>
        /// Publicly settable, so the held value may be swapped after construction; the constructor
        /// accepts null without checking.
        /// </summary>
        public CustomerNotificationLastSent CustomerNotificationLastSent { get; set; }

        public SaveCustomerNotificationLastSentCommand(CustomerNotificationLastSent customerNotificationLastSent)
        {
            CustomerNotificationLastSent = customerNotificationLastSent;
        }
    }
}
