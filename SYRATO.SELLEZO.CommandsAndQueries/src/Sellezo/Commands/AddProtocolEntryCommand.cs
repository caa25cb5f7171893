using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddProtocolEntryCommand : ICommand
    {
        public ProtocolDto Protocol { get; }

        public AddProtocolEntryCommand(ProtocolDto protocol)
        {
            Protocol = protocol;
        }
    }
}
