using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class DeleteClientCommand : ICommand
    {
        public string MachineName { get; }

        public DeleteClientCommand(string machineName)
        {
            MachineName = machineName;
        }
    }
}
