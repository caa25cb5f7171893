/*
 * Renames one role by loading it in a tracking context, setting Name to the command's new value
 * and saving.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class ChangeRoleNameCommandHandler : ICommandHandler<ChangeRoleNameCommand>
    {
        private readonly IContextFactory _contextFactory;

        public ChangeRoleNameCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(ChangeRoleNameCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Single throws InvalidOperationException when no role, or more than one role, has
                // the id, so an unknown RoleId is not reported as ObjectNotFoundException the way
                // the delete handlers report it.
                var role = dataContext.Roles.Single(x => x.Id == command.RoleId);
                role.Name = command.NewName;
                dataContext.SaveChanges();
            }
        }
    }
}
