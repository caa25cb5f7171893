/*
 * Empties the sellezo.Protocol table with one raw SQL DELETE, without loading any protocol rows
 * into the context.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class ClearProtocolsCommandHandler : ICommandHandler<ClearProtocolsCommand>
    {
        private readonly IContextFactory _contextFactory;

        public ClearProtocolsCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(ClearProtocolsCommand command)
        {
            // ExecuteSqlCommand runs at once against the database, so no SaveChanges follows; the
            // context only supplies the connection and is disposed right after.
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Delete all entries from Protocol table
                dataContext.Database.ExecuteSqlCommand(
                    "DELETE FROM sellezo.Protocol;");
            }
        }
    }
}
