/*
 * Adds existing roles to one user. The user is found by Id, or an ObjectNotFoundException is
 * thrown. Roles from the command are matched against stored roles on both Id and Name, and only
 * matching roles are added to the user's Roles collection before saving.
 */
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddUserRolesCommandHandler : ICommandHandler<AddUserRolesCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddUserRolesCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddUserRolesCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			var me = sellezoContext.Users
				.FirstOrDefault(x => x.Id == command.UserId);
			if (me == null)
			{
				throw new ObjectNotFoundException($@"Der Benutzer mit der ID '{command.UserId}' existiert nicht.");
			}

			// The whole Roles table is loaded first, so the join with the command's role list runs
			// in memory on the (Id, Name) pair. A command role whose name differs from the stored
			// one is dropped without an error.
			var rolesToAdd = sellezoContext.Roles
				.ToArray()
				.Join(command.Roles, r => new { Guid = r.Id, r.Name }, cr => new { Guid = cr.Id, cr.Name }, (r, cr) => r)
				.ToArray();

			foreach (var role in rolesToAdd)
			{
				me.Roles.Add(role);
			}
			sellezoContext.SaveChanges();
		}
	}
}
