/*
 * Loads every user with their roles and turns each one into a UserDto. The database query only
 * projects the needed columns and roles and is materialized with ToArray. After that the mapping
 * runs in memory: it merges the permissions of all roles into one entry per permission id, where a
 * grant from any role beats denials, and it maps the resource key through JpsResourceMapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using System.Data.Entity;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.DataAccess_.Components;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
	using System.Collections.Generic;
	using System.Linq;
	using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
	using SYRATO.SELLEZO.DataAccess_.Context;
	using SYRATO.SELLEZO.DataAccess_.Components;
	using SYRATO.SELLEZO.SharedContracts_.DataContracts;
	using SYRATO.SELLEZO.OperationContracts_.CQRS;
	using SYRATO.SELLEZO.OperationContracts_.Context;
	using System.Data.Entity;

	public class UsersQueryHandler : IQueryHandler<UsersQuery, IEnumerable<UserDto>>
	{
		private readonly IContextFactory _contextFactory;

		public UsersQueryHandler(IContextFactory contextFactory)
		{
			_contextFactory = contextFactory;
		}

		public IEnumerable<UserDto> Handle( UsersQuery query )
		{
			using ( var db = _contextFactory.CreateNonTrackingContext<SellezoContext>() )
			{
				// ToArray runs the query here, so the following Select works on loaded objects and
				// can use code such as JpsResourceMapper and HashSet, which SQL cannot run.
				return db.Users.Include(x => x.Roles).Select(user => new
				{
					user.Id,
					user.LastName,
					user.PreName,
					user.Salutation,
					user.VcsUserId,
					user.TcsUserId,
					user.Username,
					user.Language,
					user.JpsResourceKey,
					user.RmaResourceId,
					user.IsSellezoAdmin,
					user.Password,
					user.Roles
				}).ToArray().Select(user =>
				{
					// Despite its name, this holds role-permission entries from all the user's
					// roles, so one permission id can appear several times.
					var roles = user.Roles.SelectMany(r => r.RolePermissions).ToArray();
					// Example: role A grants P and role B denies P, so P is kept here once, as a
					// grant.
					var grantedPermissions = roles.Where(rp => rp.IsGranted).GroupBy(rp => rp.PermissionId, (k, v) => v.First()).ToArray(); // permissions that are granted by one of the roles
					var grantedIds = new HashSet<Guid>(grantedPermissions.Select(rp => rp.PermissionId));
					// Example: P is denied by roles A and B and granted by none, so only the first
					// denying entry is kept.
					var deniedPermissions = roles.Where(rp => !grantedIds.Contains(rp.PermissionId)).GroupBy(rp => rp.PermissionId, (k, v) => v.First()).ToArray(); // permissions that are only denied by all roles

					// The two arrays share no permission id, so each id yields exactly one
					// UserPermissionDto.
					var permissions = grantedPermissions.Union(deniedPermissions).Select(p => new UserPermissionDto
					{ Id = p.PermissionId, IsGranted = p.IsGranted }).ToArray();
					var jpsResourceKey = JpsResourceMapper.MapJpsResourceKey(user.JpsResourceKey);
						
					return new UserDto
					{
						JpsResourceKeyDto = jpsResourceKey,
						Id = user.Id,
						RmaResourceId = user.RmaResourceId,
						Username = user.Username,
						LastName = user.LastName,
						PreName = user.PreName,
						VcsUserId = user.VcsUserId,
						TcsUserId = user.TcsUserId,
						Salutation = user.Salutation,
						UserLanguage = user.Language,
						IsSellezoAdmin = user.IsSellezoAdmin,
						Password = user.Password,
						Permissions = permissions,
						Roles = user.Roles.Select(r => new RoleDto{Id = r.Id, Name = r.Name}).ToArray()
					};
				}).ToArray();
			}
		}
	}
}
