/*
 * Builds a user's effective permission list from the permissions held by the user's roles.
 * Permissions and products come from the IPCSv2Client and are paired by ApplicationId, which gives
 * each permission its name and application name. Role permissions whose id has no such pair are
 * dropped. The result holds one entry per permission id, granted if any role grants it, sorted by
 * application name. A missing user raises ObjectNotFoundException.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using MoreLinq;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class UserPermissionsByIdQueryHandler : IQueryHandler<UserPermissionsByIdQuery, IReadOnlyList<PermissionDto>>
    {
        private readonly IContextFactory _contextFactory;
        private readonly IPCSv2Client _pcSv2Client;

        public UserPermissionsByIdQueryHandler(IContextFactory contextFactory, IPCSv2Client pcSv2Client)
        {
            _contextFactory = contextFactory;
            _pcSv2Client = pcSv2Client;
        }

        public IReadOnlyList<PermissionDto> Handle(UserPermissionsByIdQuery query)
        {
            using (var dbContext = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                var allPermissions = _pcSv2Client.GetPermissions();
                var allProducts = _pcSv2Client.GetProducts();

                // DistinctBy keeps the first product match per permission id, so a permission
                // whose application has several products appears once.
                var sellezoPermissions = allPermissions.Join(allProducts, x => x.ApplicationId, y => y.ApplicationId, (x, y) => new { Permission = x, Products = y }).DistinctBy(x => x.Permission.Id);

                var user = dbContext.Users.Include(u => u.Roles.Select(x => x.RolePermissions)).FirstOrDefault(u => u.Id == query.UserId);
                if (user == null)
                {
                    throw new ObjectNotFoundException($"Es konnte kein User mit der ID '{query.UserId}' gefunden werden.");

                }
                // The join's result selector fills Name and ApplicationName on the DTO it receives
                // and returns that same object.
                var removeAndAddPermissions = user.Roles.SelectMany(r => r.RolePermissions.Select(rp => new PermissionDto()
                {
                    IsGranted = rp.IsGranted,
                    Id = rp.PermissionId
                })).Join(sellezoPermissions, x => x.Id, y => y.Permission.Id, (x, y) =>
                {
                    x.Name = y.Permission.Name;
                    x.ApplicationName = y.Products.ApplicationName;
                    return x;
                }).ToArray();

                // Granted wins. If role A grants permission P and role B denies it, P lands in
                // permissionIds and only the granted entry remains. Denied entries stay only for
                // ids that no role grants, again the first per id.
                var rolePermissionsToGranted = removeAndAddPermissions.Where(rp => rp.IsGranted).GroupBy(rp => rp.Id, (k, v) => v.First()).ToArray();
                var permissionIds = new HashSet<System.Guid>(rolePermissionsToGranted.Select(rp => rp.Id));
                var rolePermissionToDeny = removeAndAddPermissions.Where(rp => !permissionIds.Contains(rp.Id)).GroupBy(rp => rp.Id, (k, v) => v.First()).ToArray();
                var uniqueRolePermissions = rolePermissionsToGranted.Union(rolePermissionToDeny);

                return uniqueRolePermissions.OrderBy(x => x.ApplicationName).ToArray();
            }
        }
    }
}
