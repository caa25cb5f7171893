/*
 * Adds existing users to an existing role. The role must match both the Id and the Name in the
 * command, or an ObjectNotFoundException is thrown. Users are then loaded by the ids in UserIds
 * and attached to the role's Users collection before saving.
 */
using System.Data.Entity.Core;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddRoleUsersCommandHandler : ICommandHandler<AddRoleUsersCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddRoleUsersCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddRoleUsersCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			// Requiring the name as well as the Id means a role renamed since the caller read it
			// is treated as not found.
			var role = sellezoContext.Roles
				.FirstOrDefault(r => r.Id == command.Role.Id && r.Name == command.Role.Name);
			if (role == null)
			{
				throw new ObjectNotFoundException($@"Die Rolle mit der ID '{command.Role.Id}' und dem Namen '{command.Role.Name}' existiert nicht.");
			}

			// Ids with no matching user are silently skipped. ToArray loads the users before
			// role.Users is changed while looping.
			foreach (var u in sellezoContext.Users.Where(r => command.UserIds.Contains(r.Id)).ToArray())
			{
				role.Users.Add(u);
			}
			sellezoContext.SaveChanges();
		}
	}
}
