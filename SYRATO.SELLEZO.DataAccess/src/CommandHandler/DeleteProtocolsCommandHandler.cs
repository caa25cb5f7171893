/*
 * Runs the SQL script held in the embedded resource DeleteProtocols.sql against the Sellezo
 * database; the command's contents are not read.
 */
using System.Data.Entity;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class DeleteProtocolsCommandHandler : ICommandHandler<DeleteProtocolsCommand>
    {
        private readonly IContextFactory _contextFactory;

        public DeleteProtocolsCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(DeleteProtocolsCommand command)
        {
            using (SellezoContext context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                var sql = ResourceAccess.GetEmbeddedResource("DeleteProtocols.sql");
                // ExecuteSqlCommand sends the script straight to the database when called, outside
                // the context's change tracking, so its effect does not wait for SaveChanges.
                context.Database.ExecuteSqlCommand(sql);

                context.SaveChanges();
            }
        }
    }
}
