using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateRolePermissionsCommand : ICommand
    {
        public RoleDto Role { get; }

        public ApplicationDto Application { get; }

        public IEnumerable<RolePermissionDto> RolePermissions { get; }

        public AddOrUpdateRolePermissionsCommand(RoleDto role, ApplicationDto application, IEnumerable<RolePermissionDto> rolePermissions)
        {
            Role = role;
            Application = application;
            RolePermissions = rolePermissions;
        }
    }
}
