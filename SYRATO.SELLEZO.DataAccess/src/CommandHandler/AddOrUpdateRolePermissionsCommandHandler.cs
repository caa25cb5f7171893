/*
 * Merges the permission grants in the command into the stored RolePermissions of one role. Each
 * command entry is paired by PermissionId with that role's stored row. Unmatched entries become
 * new rows, and matched rows change only when IsGranted differs. Stored permissions that the
 * command does not mention are left as they are, so nothing is ever deleted.
 */
using System.Data.Entity;
using System.Linq;
using MoreLinq.Extensions;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddOrUpdateRolePermissionsCommandHandler : ICommandHandler<AddOrUpdateRolePermissionsCommand>
{
	private readonly IContextFactory _contextFactory;
	private readonly IPCSv2Client _pcSv2Client;

	public AddOrUpdateRolePermissionsCommandHandler(IContextFactory contextFactory, IPCSv2Client pcSv2Client)
	{
		_contextFactory = contextFactory;
		_pcSv2Client = pcSv2Client;
	}
	public void Handle(AddOrUpdateRolePermissionsCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			var role = command.Role;
			var rolePermissions = command.RolePermissions.ToArray();

			// AsEnumerable runs the query and keeps the rows tracked by this context, so setting
			// IsGranted on them below is written by SaveChanges.
			var sellezoContextRolePermissions = sellezoContext.RolePermissions
				.Where(x => x.RoleId == role.Id)
				.AsEnumerable();

			// MoreLinq LeftJoin keeps every command entry, with InDatabase null when the role has
			// no row for that PermissionId. Example: command {P1 granted, P2 denied} against
			// stored {P1 denied} gives P1 to change and P2 to add.
			var merged = rolePermissions.LeftJoin(
				sellezoContextRolePermissions,
				x => x.PermissionId,
				y => y.PermissionId,
				x => new { ToChange = x, InDatabase = (RolePermission)null },
				(x, y) => new { ToChange = x, InDatabase = y })
				.ToArray();

			var rolesToAdd = merged
				.Where(x => x.InDatabase == null)
				.Select(x => new RolePermission { RoleId = role.Id, PermissionId = x.ToChange.PermissionId, IsGranted = x.ToChange.IsGranted })
				.ToArray();

			// Rows whose grant already matches are skipped, so they cause no update.
			var rolesToChange = merged.Where(x => x.InDatabase != null && x.InDatabase.IsGranted != x.ToChange.IsGranted).ToArray();

			sellezoContext.RolePermissions.AddRange(rolesToAdd);

			foreach (var f in rolesToChange)
			{
				f.InDatabase.IsGranted = f.ToChange.IsGranted;
			}

			sellezoContext.SaveChanges();
		}
	}
}
