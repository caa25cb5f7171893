/*
 * Parameterless command; the type itself is the whole request, carrying no data.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands.CustomerNotification
{
    public class AddDefaultNotificationSettingsCommand : ICommand
    {
    }
}
