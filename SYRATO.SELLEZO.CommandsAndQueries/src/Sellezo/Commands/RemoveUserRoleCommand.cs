using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class RemoveUserRoleCommand : ICommand
    {
        public Guid UserId { get; }

        public RoleDto Role { get; }

        public RemoveUserRoleCommand(Guid userId, RoleDto role)
        {
            UserId = userId;
            Role = role;
        }
    }
}
