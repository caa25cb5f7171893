/*
 * Deletes every acceptance protocol, with its failed and successful child protocols loaded first,
 * in one save.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Data.Entity;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class DeleteAllAcceptanceProtocolsCommandHandler : ICommandHandler<DeleteAllAcceptanceProtocolsCommand>
    {
        private readonly IContextFactory _contextFactory;

        public DeleteAllAcceptanceProtocolsCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(DeleteAllAcceptanceProtocolsCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Both child collections are included so their rows are tracked when each parent
                // is removed, letting the model's relationship rules act on them at SaveChanges.
                var query = dataContext.AcceptanceProtocols
                    .Include(x => x.FailedAcceptanceProtocols)
                    .Include(x => x.SuccessfulAcceptanceProtocols);

                // ToArray materializes all protocols before removal; on an empty table the array
                // is empty and SaveChanges writes nothing.
                var toDelete = query.ToArray();

                dataContext.AcceptanceProtocols.RemoveRange(toDelete);
                dataContext.SaveChanges();
            }
        }
    }
}
