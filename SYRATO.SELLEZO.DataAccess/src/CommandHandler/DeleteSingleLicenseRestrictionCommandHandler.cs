/*
 * Removes the user conditions that match one condition text from the restriction of a given
 * license; the restriction row itself stays. The restriction is looked up by license, and its
 * matching License2User rows are deleted in one save.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    internal class DeleteSingleLicenseRestrictionCommandHandler : ICommandHandler<DeleteSingleLicenseRestrictionCommand>
    {
        private readonly IContextFactory _contextFactory;

        public DeleteSingleLicenseRestrictionCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(DeleteSingleLicenseRestrictionCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                var restriction = dataContext.LicenseRestriction.FirstOrDefault(x => x.LicenseId == command.LicenseId);

                // A license without a restriction is a silent no-op here, whereas the single-item
                // delete handlers in this document throw instead.
                if (restriction == null)
                {
                    return;
                }
                
                // Every entry of that restriction whose Condition equals the command's condition,
                // ignoring case, is removed, so duplicates all go at once. If none match,
                // SaveChanges writes nothing.
                var entriesToRemove = dataContext.License2User.Where(x => x.LicenseRestrictionReferenceId == restriction.Id && x.Condition.Equals(command.Condition, StringComparison.CurrentCultureIgnoreCase));
                dataContext.License2User.RemoveRange(entriesToRemove);

                dataContext.SaveChanges();
            }
        }
    }
}
