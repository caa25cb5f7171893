using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class RemoveUserCommand : ICommand
    {
        public Guid Id { get; }

        public RemoveUserCommand(Guid id)
        {
            Id = id;
        }
    }
}
