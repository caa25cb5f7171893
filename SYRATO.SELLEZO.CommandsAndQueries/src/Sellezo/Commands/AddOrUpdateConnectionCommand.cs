using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateConnectionCommand : ICommand
    {
        public ConnectionBase ConnectionBase { get; }

        public AddOrUpdateConnectionCommand(ConnectionBase connectionBase)
        {
            ConnectionBase = connectionBase;
        }
    }
}
