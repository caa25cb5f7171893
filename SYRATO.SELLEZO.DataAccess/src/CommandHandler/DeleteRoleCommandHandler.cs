/*
 * Deletes one role by id and throws ObjectNotFoundException when the id is unknown.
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
    public class DeleteRoleCommandHandler : ICommandHandler<DeleteRoleCommand>
    {
        private readonly IContextFactory _contextFactory;

        public DeleteRoleCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(DeleteRoleCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Only the role row is loaded, so any rows referencing it are left to the model's
                // and database's delete rules when SaveChanges runs. If the role is missing,
                // nothing is marked and the exception below carries the requested id.
                var role = dataContext.Roles.FirstOrDefault(r => r.Id == command.RoleId);
                if (role == null)
                {
                    throw new ObjectNotFoundException($"Die Rolle mit der ID '{command.RoleId}' existiert nicht.");
                }

                dataContext.Roles.Remove(role);
                dataContext.SaveChanges();
            }
        }
    }
}
