using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class CreateVcsGuidCommand : ICommand
    {
        public Guid Guid { get; }

        public CreateVcsGuidCommand(Guid guid)
        {
            Guid = guid;
        }
    }
}
