using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class DeleteConnectionCommand : ICommand
    {
        public string Name { get; }

        public DeleteConnectionCommand(string name)
        {
            Name = name;
        }
    }
}
