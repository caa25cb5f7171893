using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddRoleCommand : ICommand
    {
        public string Name { get; }

        public AddRoleCommand(string name)
        {
            Name = name;
        }
    }
}
