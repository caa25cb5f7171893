using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddUserRolesCommand : ICommand
    {
        public Guid UserId { get; }

        public IEnumerable<RoleDto> Roles { get; }

        public AddUserRolesCommand(Guid userId, IEnumerable<RoleDto> roles)
        {
            UserId = userId;
            Roles = roles;
        }
    }
}
