/*
 * Answers whether the license named in the query is restricted, treating a license with no
 * restriction row as unrestricted.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    internal class LoadRestrictionOptionQueryHandler : IQueryHandler<LoadRestrictionOptionQuery, bool>
    {
        private readonly IContextFactory _contextFactory;

        public LoadRestrictionOptionQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public bool Handle(LoadRestrictionOptionQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // If several rows share the LicenseId, FirstOrDefault takes one of them; which one
                // is not fixed, since there is no ordering.
                LicenseRestriction restriction = context.LicenseRestriction.FirstOrDefault(x => x.LicenseId == query.LicenseId);
                return restriction != null &&  restriction.Restricted;
            }
        }
    }
}
