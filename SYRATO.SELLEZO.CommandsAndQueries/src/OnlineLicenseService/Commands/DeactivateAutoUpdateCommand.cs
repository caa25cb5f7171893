/*
 * Carries no data; the command type alone forms the request, and the constructor is empty.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    public class DeactivateAutoUpdateCommand : ICommand
    {
        public DeactivateAutoUpdateCommand()
        {
        }
    }
}
