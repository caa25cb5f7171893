/*
 * Appends a Protocol entry that records one process run on a machine: action, arguments, exit code
 * and process name. The status enum is stored as its int value. A missing or default timestamp is
 * stored as null.
 */
using System;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddProtocolEntryCommandHandler : ICommandHandler<AddProtocolEntryCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddProtocolEntryCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddProtocolEntryCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			var protocolEntry = new Protocol
			{
				MachineName = command.Protocol.MachineName,
				Action = command.Protocol.Action,
				Arguments = command.Protocol.Arguments,
				ExitCode = command.Protocol.ExitCode,
				ProcessName = command.Protocol.ProcessName,
				TimeStamp = (command.Protocol.TimeStamp != null && command.Protocol.TimeStamp != DateTime.MinValue) ? command.Protocol.TimeStamp : (DateTime?)null,
				Status = (int)command.Protocol.Status,
			};
			sellezoContext.Protocols.Add(protocolEntry);
			sellezoContext.SaveChanges();
		}
	}
}
