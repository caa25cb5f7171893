/*
 * Records a license assignment by inserting one LicenseAssignment row built from the command's
 * ProductId and UserId.
 */
using System.Data.Entity;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class AddLicenseAssignmentCommandHandler : ICommandHandler<AddLicenseAssignmentCommand>
    {
        private readonly IContextFactory _contextFactory;

        public AddLicenseAssignmentCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(AddLicenseAssignmentCommand command)
        {
            using (SellezoContext context = _contextFactory.CreateTrackingContext<SellezoContext>())

            {
                // Nothing here checks whether the same product and user pair already exists; the
                // row is added as given and written by SaveChanges below.
                context.LicenseAssignments.Add(new LicenseAssignment()
                {
                    ProductId = command.ProductId,
                    UserId = command.UserId
                });
                context.SaveChanges();
            }
        }
    }
}
