using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddSystemInfoCommand : ICommand
    {
        public string SystemInfo { get; }

        public AddSystemInfoCommand(string systemInfo)
        {
            SystemInfo = systemInfo;
        }
    }
}
