/*
 * Replaces the stored OSA registration with a new row that takes its name and OSA value from the
 * command and keeps the other fields of the previous row. One tracking context per call reads the
 * first existing row, removes it if present, adds the new row, and saves both changes at once.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    /// <summary>
    /// Replaces the registration by deleting the old row and adding a new one.
    /// </summary>
    public class UpdateOsaRegistrationCommandHandler : ICommandHandler<UpdateOsaRegistrationCommand>
    {
        private readonly IContextFactory _contextFactory;

        public UpdateOsaRegistrationCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(UpdateOsaRegistrationCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Only the first row is read and replaced; any further rows are left as they are.
                var oldOsaRegistration = context.OsaRegistration.FirstOrDefault();
                if (oldOsaRegistration != null)
                {
                    // The removal and the add are committed together by the SaveChanges below.
                    context.OsaRegistration.Remove(oldOsaRegistration);
                }

                // With no old row, the copied fields become null and Email becomes empty text.
                context.OsaRegistration.Add(new OsaRegistration
                {
                    Name = command.OsaRegistration.Name,
                    Osa = command.OsaRegistration.Osa,
                    Email = oldOsaRegistration?.Email ?? string.Empty,
                    TechEmail = oldOsaRegistration?.TechEmail,
                    UpdatesEmail = oldOsaRegistration?.UpdatesEmail,
                    Street = oldOsaRegistration?.Street,
                    Postal = oldOsaRegistration?.Postal,
                    City = oldOsaRegistration?.City
                });
                context.SaveChanges();
            }
        }
    }
}
