/*
 * Deletes every user row; the command's contents are never read.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Data.Entity;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class RemoveAllUsersCommandHandler : ICommandHandler<RemoveAllUsersCommand>
    {
        private readonly IContextFactory _contextFactory;

        public RemoveAllUsersCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(RemoveAllUsersCommand commmand)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                DbSet<User> users = dataContext.Users;
                // RemoveRange enumerates the whole DbSet, loading all users before each is marked
                // deleted. Rows in other tables that reference users are handled by the model and
                // database rules when SaveChanges runs.
                dataContext.Users.RemoveRange(users);
                dataContext.SaveChanges();
            }
        }
    }
}
