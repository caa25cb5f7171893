/*
 * Carries no data: the command's type is its whole message, and the constructor does nothing.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    public class ActivateAutoUpdateForReleaseProcessRegistrationsCommand : ICommand
    {
        public ActivateAutoUpdateForReleaseProcessRegistrationsCommand()
        {
        }
    }
}
