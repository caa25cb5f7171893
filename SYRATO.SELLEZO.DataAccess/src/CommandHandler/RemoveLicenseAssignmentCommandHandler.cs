/*
 * Deletes the license assignment for one product and user pair, throwing ObjectNotFoundException
 * when that pair has none.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Data.Entity.Core;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class RemoveLicenseAssignmentCommandHandler : ICommandHandler<RemoveLicenseAssignmentCommand>
    {
        private readonly IContextFactory _contextFactory;

        public RemoveLicenseAssignmentCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(RemoveLicenseAssignmentCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Both ProductId and UserId must match. If more than one row matches, only the
                // first found is removed, so two assignments of the same product to one user take
                // two calls.
                var assignment = dataContext.LicenseAssignments.FirstOrDefault(x => x.ProductId == command.ProductId && x.UserId == command.UserId);

                if (assignment == null)
                {
                    // The message names both ids, so the caller can tell which pair was missing.
                    throw new ObjectNotFoundException($"LicenseAssignment für ProductId '{command.ProductId}' und UserId '{command.UserId}' wurde nicht gefunden.");
                }

                dataContext.LicenseAssignments.Remove(assignment);
                dataContext.SaveChanges();
            }
        }
    }
}
