/*
 * Replaces a user's stored password with a BCrypt hash of the new plain-text password. An unknown
 * user id throws ObjectNotFoundException.
 */
using System.Data.Entity.Core;
using System.Linq;
using BCrypt.Net;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class UpdateUserPasswordCommandHandler : ICommandHandler<UpdateUserPasswordCommand>
    {
        private readonly IContextFactory _contextFactory;

        public UpdateUserPasswordCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(UpdateUserPasswordCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                var user = context.Users.FirstOrDefault(x => x.Id == command.Id);
                if (user == null)
                {
                    throw new ObjectNotFoundException($"Der Benutzer mit der ID '{command.Id}' existiert nicht.");
                }

                // The work factor is 12, meaning 2^12 key-expansion rounds. BCrypt embeds a random
                // salt in the hash string, so the same password yields a different stored value on
                // each call.
                user.Password = BCrypt.Net.BCrypt.HashPassword(command.Password, 12);
                context.SaveChanges();
            }
        }
    }
}
