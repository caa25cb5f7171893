/*
 * Command message wrapping one Warning, set once by the constructor and read-only afterward.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    public class UpdateWarningCommand : ICommand
    {
        public Warning Warning { get; }

        public UpdateWarningCommand(Warning warning)
        {
            Warning = warning;
        }
    }

}
