/*
 * Deletes every license assignment row; nothing from the command is read.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Data.Entity;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class ClearLicenseAssignmentsCommandHandler : ICommandHandler<ClearLicenseAssignmentsCommand>
    {
        private readonly IContextFactory _contextFactory;

        public ClearLicenseAssignmentsCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(ClearLicenseAssignmentsCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                DbSet<LicenseAssignment> assignments = dataContext.LicenseAssignments;
                // RemoveRange enumerates the whole DbSet it is given, so all assignments are
                // loaded into the context before each is marked deleted for SaveChanges. An empty
                // table simply saves nothing.
                dataContext.LicenseAssignments.RemoveRange(assignments);
                dataContext.SaveChanges();
            }
        }
    }
}
