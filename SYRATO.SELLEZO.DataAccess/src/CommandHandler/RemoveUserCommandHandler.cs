/*
 * Deletes one user by id and throws ObjectNotFoundException, naming the id, when the id is
 * unknown.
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
    public class RemoveUserCommandHandler : ICommandHandler<RemoveUserCommand>
    {
        private readonly IContextFactory _contextFactory;

        public RemoveUserCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(RemoveUserCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Only the user row is loaded; this handler does not remove the user's license
                // assignments itself, since those have their own handlers in this document.
                var user = dataContext.Users.FirstOrDefault(x => x.Id == command.Id);

                if (user == null)
                {
                    throw new ObjectNotFoundException($"Der Benutzer mit der ID '{command.Id}' konnte nicht gefunden werden.");
                }

                dataContext.Users.Remove(user);

                // The delete reaches the database only at this SaveChanges, and a failure here
                // leaves the user in place.
                dataContext.SaveChanges();
            }
        }
    }
}
