using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddRoleUsersCommand : ICommand
    {
        public RoleDto Role { get; }

        public IEnumerable<Guid> UserIds { get; }

        public AddRoleUsersCommand(RoleDto role, IEnumerable<Guid> userIds)
        {
            Role = role;
            UserIds = userIds;
        }
    }
}
