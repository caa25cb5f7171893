/*
 * Loads every license assignment as a pair of product id and user id, with no filter taken from
 * the query.
 */
using System.Collections.Generic;
using System.Linq;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class LicenseAssignmentsQueryHandler : IQueryHandler<LicenseAssignmentsQuery, IEnumerable<LicenseAssignmentDto>>
    {
        private readonly IContextFactory _contextFactory;

        public LicenseAssignmentsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<LicenseAssignmentDto> Handle(LicenseAssignmentsQuery query)
        {
            using (SellezoContext cmcContext = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // ToArray runs the query while the context is still open; a deferred query
                // enumerated after the using block would hit a disposed context. The projection
                // reads only the two id columns.
                return cmcContext.LicenseAssignments.Select(x => new LicenseAssignmentDto
                {
                    ProductId = x.ProductId,
                    UserId = x.UserId
                }).ToArray();
            }
        }
    }
}
