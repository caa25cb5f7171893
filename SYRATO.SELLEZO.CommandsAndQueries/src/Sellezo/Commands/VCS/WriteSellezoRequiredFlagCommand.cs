using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS
{
    public class WriteSellezoRequiredFlagCommand : ICommand
    {
        public bool Required { get; }

        public WriteSellezoRequiredFlagCommand(bool required)
        {
            Required = required;
        }
    }
}
