/*
 * Points the default connection for one database type at a named Connection. The DefaultConnection
 * row is found by DatabaseType, matched against the command's ApplicationId; if none exists, one
 * is created. It is then linked to the Connection whose Name equals the command's connection name,
 * and saved.
 */
using System.Data.Entity;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddOrUpdateDefaultConnectionCommandHandler : ICommandHandler<AddOrUpdateDefaultConnectionCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddOrUpdateDefaultConnectionCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddOrUpdateDefaultConnectionCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			DefaultConnection defaultConnection = sellezoContext.DefaultConnections
				.FirstOrDefault(x => x.DatabaseType == command.ConnectionBase.ApplicationId) ?? sellezoContext.DefaultConnections.Add(new DefaultConnection());

			defaultConnection.DatabaseType = command.ConnectionBase.ApplicationId;
			// First throws if no Connection with this name exists, so the named connection must be
			// stored beforehand, for example through AddOrUpdateConnectionCommandHandler.
			defaultConnection.Connection = sellezoContext.Connections.First(x => x.Name == command.ConnectionBase.Name);

			sellezoContext.SaveChanges();
		}
	}
}
