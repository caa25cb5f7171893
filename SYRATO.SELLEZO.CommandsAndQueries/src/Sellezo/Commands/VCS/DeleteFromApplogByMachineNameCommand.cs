using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS
{
    public class DeleteFromApplogByMachineNameCommand : ICommand
    {
        public string MachineName { get; }

        public DeleteFromApplogByMachineNameCommand(string machineName)
        {
            MachineName = machineName;
        }
    }
}
