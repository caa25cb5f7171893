/*
 * Parameterless command; its type alone forms the request and carries no data.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands.Triggered
{
    public class AdaptiveIndexDefragCommand : ICommand
    {
    }
}
