using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateClientCommand : ICommand
    {
        public ClientDto Client { get; }

        public AddOrUpdateClientCommand(ClientDto client)
        {
            Client = client;
        }
    }
}
