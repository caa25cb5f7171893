/*
 * Deletes all license assignments belonging to one user and returns early when the user has none.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class RemoveAllLicenseAssignmentsCommandHandler : ICommandHandler<RemoveAllLicenseAssignmentsCommand>
    {
        private readonly IContextFactory _contextFactory;

        public RemoveAllLicenseAssignmentsCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(RemoveAllLicenseAssignmentsCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // The query is deferred: Any runs it once as an existence check, and RemoveRange
                // enumerates it again to load the rows it marks for deletion. Assignments of other
                // users are untouched.
                var assignements = dataContext.LicenseAssignments
                    .Where(x => x.UserId == command.UserId);

                if (assignements.Any() == false)
                {
                    return;
                }

                dataContext.LicenseAssignments.RemoveRange(assignements);
                dataContext.SaveChanges();
            }
        }
    }
}
