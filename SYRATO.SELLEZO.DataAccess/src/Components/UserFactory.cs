/*
 * Builds a UserDto from a User entity by copying its profile fields and role list. It also merges
 * all role permissions into one entry per permission id. A permission counts as granted if any
 * role grants it, and as denied only when no role grants it.
 */
using System.Collections.Generic;
using System.Linq;

using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.DataAccess_.OperationContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.Components
{
    public class UserFactory : IUserFactory
    {
        public UserDto CreateUser(User user)
        {
            // Collects every permission entry of every role, whether IsGranted is true or false;
            // user.Roles must be non-null.
            RolePermission[] grantedPermissions =
                user.Roles.SelectMany(r => r.RolePermissions).ToArray();
            // Keeps one granted entry per PermissionId, and GroupBy takes the first of each group.
            // Only its id and IsGranted are used later.
            RolePermission[] distinctGrantedPermissionEntities =
                grantedPermissions.Where(rp => rp.IsGranted).GroupBy(rp => rp.PermissionId, (k, v) => v.First()).ToArray();

            HashSet<System.Guid> grantedIds =
                new HashSet<System.Guid>(distinctGrantedPermissionEntities.Select(rp => rp.PermissionId));

            // Deny entries survive only for ids that no role grants, so a grant wins. For example,
            // if role A grants P and role B denies P, P is granted, while Q denied by B alone
            // stays denied.
            RolePermission[] distinctDeniedPermissionEntities = grantedPermissions.Where(rp => !grantedIds.Contains(rp.PermissionId))
            .GroupBy(rp => rp.PermissionId,
                (k, v) => v.First())
            .ToArray();

            // The two arrays share no PermissionId, so each permission appears once in the result.
            UserPermissionDto[] userPermissions = distinctGrantedPermissionEntities.Union(distinctDeniedPermissionEntities)
                .Select(p => new UserPermissionDto { Id = p.PermissionId, IsGranted = p.IsGranted })
                .ToArray();

            RoleDto[] roles = user.Roles.Select(r => new RoleDto { Id = r.Id, Name = r.Name }).ToArray();

            // The key is copied inline, and a null key leaves JpsResourceKeyDto null.
            JpsResourceKeyDto jpsResourceKey = null;
            if (user.JpsResourceKey != null)
            {
                jpsResourceKey = new JpsResourceKeyDto
                {
                    ResourceId = user.JpsResourceKey.ResourceId,
                    CompanyId = user.JpsResourceKey.CompanyId
                };
            }
            var userDto = new UserDto
            {
                Id = user.Id,
                Username = user.Username,
                Password = user.Password,
                LastName = user.LastName,
                PreName = user.PreName,
                Salutation = user.Salutation,
                TcsUserId = user.TcsUserId,
                VcsUserId = user.VcsUserId,
                Roles = roles,
                Permissions = userPermissions,
                UserLanguage = user.Language,
                JpsResourceKeyDto = jpsResourceKey,
                RmaResourceId = user.RmaResourceId
            };


            return userDto;
        }
    }
}
