using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class ChangeRoleNameCommand : ICommand
    {
        public string NewName { get; }

        public Guid RoleId { get; }

        public ChangeRoleNameCommand(string newName, Guid roleId)
        {
            NewName = newName;
            RoleId = roleId;
        }
    }
}
