using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddAcceptanceProtocolCommand : ICommand
    {
        public AcceptanceProtocol AcceptanceProtocol { get; }

        public AddAcceptanceProtocolCommand(AcceptanceProtocol acceptanceProtocol)
        {
            AcceptanceProtocol = acceptanceProtocol;
        }
    }
}
