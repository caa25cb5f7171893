using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class RemoveFileInformationCommand : ICommand
    {
        public Guid Id { get; }

        public RemoveFileInformationCommand(Guid id)
        {
            Id = id;
        }
    }
}
