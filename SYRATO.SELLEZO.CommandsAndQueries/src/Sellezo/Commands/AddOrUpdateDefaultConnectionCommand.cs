using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateDefaultConnectionCommand : ICommand
    {
        public ConnectionBase ConnectionBase { get; }

        public AddOrUpdateDefaultConnectionCommand(ConnectionBase connectionBase)
        {
            ConnectionBase = connectionBase;
        }
    }
}
