/*
 * Overwrites the three email addresses on the first OsaRegistration row with the values from the
 * command.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class SaveEmailCommandHandler : ICommandHandler<SaveEmailCommand>
    {
        private readonly IContextFactory _contextFactory;

        public SaveEmailCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(SaveEmailCommand command)
        {
            using (var context = this._contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // FirstOrDefault without an ordering takes whichever row the database returns
                // first. Only that one row is changed.
                var osaRegistration = context.OsaRegistration.FirstOrDefault();
                if (osaRegistration == null)
                {
                    // When no registration exists, the command does nothing: no row is created and
                    // no error is raised.
                    return;
                }

                osaRegistration.Email = command.Email;
                osaRegistration.TechEmail = command.TechEmail;
                osaRegistration.UpdatesEmail = command.UpdatesEmail;
                context.SaveChanges();
            }
        }
    }
}
