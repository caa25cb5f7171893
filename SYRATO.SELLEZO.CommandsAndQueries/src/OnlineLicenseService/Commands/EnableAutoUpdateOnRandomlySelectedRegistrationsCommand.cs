/*
 * Carries no data and no DataContract attributes; the empty constructor sets nothing, so the type
 * is the whole message.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    public class EnableAutoUpdateOnRandomlySelectedRegistrationsCommand : ICommand
    {
        public EnableAutoUpdateOnRandomlySelectedRegistrationsCommand()
        {
        }
    }
}
