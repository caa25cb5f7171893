/*
 * Parameterless command with no data members; its type alone identifies the request.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService
{
    public class CancelReleaseProcessCommand : ICommand
    {
        public CancelReleaseProcessCommand()
        {
        }
    }
}
