/*
 * Stores the restriction flag for one license, creating the LicenseRestriction row on first use
 * and updating it afterwards. Lookup, add or update, and save all run in one tracking context.
 */
using System;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    internal class SaveRestrictionOptionCommandHandler : ICommandHandler<SaveRestrictionOptionCommand>
    {
        private readonly IContextFactory _contextFactory;

        public SaveRestrictionOptionCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(SaveRestrictionOptionCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // The row is found by LicenseId, not by its own Id. If several rows share a
                // LicenseId, only the first one returned is updated.
                var licenseRestriction = context.LicenseRestriction.FirstOrDefault(x => x.LicenseId == command.LicenseId);

                if (licenseRestriction == null)
                {
                    // A new row gets a fresh Guid as its key.
                    licenseRestriction = new LicenseRestriction
                    {
                        Id = Guid.NewGuid(),
                        LicenseId = command.LicenseId,
                        Restricted = command.Restricted
                    };
                    context.LicenseRestriction.Add(licenseRestriction);
                }
                else
                {
                    licenseRestriction.Restricted = command.Restricted;
                }
                // This save covers both branches, inserting the new row or persisting the changed
                // flag on the tracked one.
                context.SaveChanges();
            }
        }
    }
}
