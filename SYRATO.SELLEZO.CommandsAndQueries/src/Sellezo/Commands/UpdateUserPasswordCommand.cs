using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class UpdateUserPasswordCommand : ICommand
    {
        public Guid Id { get; }

        public string Password { get; }

        public UpdateUserPasswordCommand(Guid id, string password)
        {
            Id = id;
            Password = password;
        }
    }
}
