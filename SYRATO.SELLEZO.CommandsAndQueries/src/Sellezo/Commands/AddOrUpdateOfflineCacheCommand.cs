using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateOfflineCacheCommand : ICommand
    {
        public string Name { get; }

        public string Value { get; }

        public AddOrUpdateOfflineCacheCommand(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
