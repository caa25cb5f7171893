/*
 * Creates a Role with the given name and saves it. It does not check whether a role with that name
 * already exists.
 */
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddRoleCommandHandler : ICommandHandler<AddRoleCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddRoleCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	/// <summary>
	/// Unlike AddUserCommandHandler, this returns nothing, so callers must look the role up again
	/// to learn its Id.
	/// </summary>
	public void Handle(AddRoleCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			var role = new Role
			{
				Name = command.Name
			};
			sellezoContext.Roles.Add(role);
			sellezoContext.SaveChanges();
		}
	}
}
