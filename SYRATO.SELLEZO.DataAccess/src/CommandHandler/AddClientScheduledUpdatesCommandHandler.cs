/*
 * Replaces a machine's whole set of scheduled client updates. All existing ClientScheduledUpdates
 * rows whose MachineName matches the command (ignoring case) are deleted and saved first. Then one
 * new row is inserted per id in UpdateFileIds, each with the command's machine name and
 * ScheduledUpdateTime. An empty UpdateFileIds therefore just clears the machine's schedule.
 */
using System;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddClientScheduledUpdatesCommandHandler : ICommandHandler<AddClientScheduledUpdatesCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddClientScheduledUpdatesCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddClientScheduledUpdatesCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			var existingEntries = sellezoContext.ClientScheduledUpdates
					.Where(x => x.MachineName.Equals(command.MachineName, StringComparison.OrdinalIgnoreCase));

			// The deletion is saved on its own before any insert, so if the later save fails, the
			// old entries are already gone.
			sellezoContext.ClientScheduledUpdates.RemoveRange(existingEntries);
			sellezoContext.SaveChanges();

			// One row per file id, so ids {7, 9} give two rows that share the same MachineName and
			// ScheduledUpdateTime.
			var entries = command.UpdateFileIds
				.Select(x => new ClientScheduledUpdate
				{
					MachineName = command.MachineName,
					ScheduledUpdateTime = command.ScheduledUpdateTime,
					UpdateFileId = x
				}).ToList();

			sellezoContext.ClientScheduledUpdates.AddRange(entries);
			sellezoContext.SaveChanges();
		}
	}
}
