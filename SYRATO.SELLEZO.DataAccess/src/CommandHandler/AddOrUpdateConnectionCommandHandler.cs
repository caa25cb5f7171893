/*
 * Upserts a Connection keyed by its Name. If no row with that name is found, a new tracked
 * Connection is added. Name, ConnectionString and ApplicationId are then copied from the command's
 * ConnectionBase onto that row and saved.
 */
using System.Data.Entity;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddOrUpdateConnectionCommandHandler : ICommandHandler<AddOrUpdateConnectionCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddOrUpdateConnectionCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddOrUpdateConnectionCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			// DbSet.Add returns the entity it adds, so both branches give one tracked Connection
			// to fill in below.
			Connection connection = sellezoContext.Connections.FirstOrDefault(c => c.Name == command.ConnectionBase.Name) ?? sellezoContext.Connections.Add(new Connection());
			// Setting Name matters only for a new row, which starts without one.
			connection.Name = command.ConnectionBase.Name;
			connection.ConnectionString = command.ConnectionBase.ConnectionString;
			connection.ApplicationId = command.ConnectionBase.ApplicationId;
			sellezoContext.SaveChanges();
		}
	}
}
