/*
 * Deletes the scheduled client updates matching both the command's machine name and its update
 * file id. Schedules for the same file on other machines, and for other files on the same machine,
 * stay untouched.
 */
using System.Linq;

using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class RemoveClientScheduledUpdateCommandHandler : ICommandHandler<RemoveClientScheduledUpdateCommand>
    {
        private readonly IContextFactory _contextFactory;

        public RemoveClientScheduledUpdateCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(RemoveClientScheduledUpdateCommand command)
        {
            using (SellezoContext context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                var updateFilesData = context.ClientScheduledUpdates.Where(
                    x => x.MachineName == command.MachineName && x.UpdateFileId == command.UpdateFileId);
                // RemoveRange enumerates the query, loading the matching rows and marking them
                // deleted; nothing is removed until SaveChanges. If no row matches, nothing is
                // deleted and the save still succeeds.
                context.ClientScheduledUpdates.RemoveRange(updateFilesData);
                context.SaveChanges();
            }
        }
    }
}
