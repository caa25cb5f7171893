/*
 * Data-free ICommand without DataContract attributes; its empty constructor sets nothing.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    public class CompleteReleaseProcessCommand : ICommand
    {
        public CompleteReleaseProcessCommand()
        {
        }
    }
}
