/*
 * Stores a name/value pair in OfflineCaches. The row is matched by Name: if it is missing, a new
 * one is added; if it exists, only its Value is overwritten. The change is saved at the end.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddOrUpdateOfflineCacheCommandHandler : ICommandHandler<AddOrUpdateOfflineCacheCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddOrUpdateOfflineCacheCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddOrUpdateOfflineCacheCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			// Copied into locals so the lambda below captures plain strings rather than the
			// command object.
			var name = command.Name;
			var value = command.Value;
			var offlineCache = sellezoContext.OfflineCaches.FirstOrDefault(x => x.Name == name);

			if (offlineCache == null)
				sellezoContext.OfflineCaches.Add(new OfflineCache { Name = name, Value = value });
			else
				offlineCache.Value = value;

			sellezoContext.SaveChanges();
		}
	}
}
