/*
 * Removes one role from a user's role collection after checking that the user exists and that the
 * role is assigned to that user. Either missing case throws ObjectNotFoundException with a German
 * message, before anything is changed.
 */
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class RemoveUserRoleCommandHandler : ICommandHandler<RemoveUserRoleCommand>
    {
        private readonly IContextFactory _contextFactory;

        public RemoveUserRoleCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(RemoveUserRoleCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                var user = context.Users.FirstOrDefault(x => x.Id == command.UserId);
                if (user == null)
                {
                    throw new ObjectNotFoundException($"Der Benutzer mit der ID '{command.UserId}' existiert nicht.");
                }

                // A role matches only when both Id and Name are equal. A role with the right Id
                // but a different Name counts as not assigned and throws.
                var roleToRemove = user.Roles.FirstOrDefault(r => r.Id == command.Role.Id && r.Name == command.Role.Name);

                if (roleToRemove == null)
                {
                    throw new ObjectNotFoundException($"Die Rolle mit der ID '{command.Role.Id}' und dem Namen '{command.Role.Name}' ist dem Benutzer nicht zugewiesen.");
                }

                // The role is taken out of this user's Roles collection, and SaveChanges then
                // writes that change.
                user.Roles.Remove(roleToRemove);
                context.SaveChanges();
            }
        }
    }
}
