/*
 * Deletes the stored connection with the given name, raising ObjectNotFoundException with a German
 * message when none exists.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class DeleteConnectionCommandHandler : ICommandHandler<DeleteConnectionCommand>
    {
        private readonly IContextFactory _contextFactory;

        public DeleteConnectionCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(DeleteConnectionCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // DefaultConnection is loaded along with the connection, so that related row is
                // tracked when the connection is removed and the model's relationship rules apply
                // to it at save. If several connections share the name, only the first one found
                // is deleted.
                var connection = dataContext.Connections.Include(x => x.DefaultConnection).FirstOrDefault(x => x.Name == command.Name);

                if(connection==null)
                {
                    throw new ObjectNotFoundException($"Die zu löschende Verbindung mit dem Namen '{command.Name}' existiert nicht.");
                }

                dataContext.Connections.Remove(connection);
                dataContext.SaveChanges();
            }
        }
    }
}
