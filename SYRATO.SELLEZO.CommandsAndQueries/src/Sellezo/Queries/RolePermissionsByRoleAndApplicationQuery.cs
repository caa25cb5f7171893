using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class RolePermissionsByRoleAndApplicationQuery : IQuery<IReadOnlyList<RolePermissionDto>>
    {
        public RoleDto Role { get; }

        public ApplicationDto Application { get; }

        public RolePermissionsByRoleAndApplicationQuery(RoleDto role, ApplicationDto application)
        {
            Role = role;
            Application = application;
        }
    }
}
