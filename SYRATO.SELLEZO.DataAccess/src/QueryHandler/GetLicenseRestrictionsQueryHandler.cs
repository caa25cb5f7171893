using System.Linq;
using System.Data.Entity;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.LicensingContracts_;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    internal class GetLicenseRestrictionsQueryHandler : IQueryHandler<GetLicenseRestrictionsQuery, LicenseWithRestrictions>
    {
        private readonly IContextFactory _contextFactory;

        public GetLicenseRestrictionsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Diese Funktion gibt alle relevanten Datensätze von LicenseRestrictions und LicenseUser2 für eine angegebene Lizenzen-ID zurück
        /// </summary>
        /// <param name="query">ist die Lizenzen-ID</param>
        /// <returns>ein Objekt LicenseWithRestrictions gebildet mit den relevanten Feldern von LicenseRestrictions und LicenseUser2</returns>
        public LicenseWithRestrictions Handle(GetLicenseRestrictionsQuery query)
        {
            using var context = _contextFactory.CreateTrackingContext<SellezoContext>();

            // Include loads the License2User rows in the same query; only the first restriction
            // row for the license is used.
            var restrictions = context.LicenseRestriction.Where(x => x.LicenseId == query.LicenseId).Include(x => x.License2User).FirstOrDefault();
           
            // An unknown license id gives null.
            if(restrictions == null)
            {
                return null;
            }

            // Every condition carries the parent row's Restricted flag; with no user rows
            // Restrictions is null rather than empty.
            return new LicenseWithRestrictions()
            {
                LicenseId = query.LicenseId,
                Restrictions = restrictions.License2User != null && restrictions.License2User.Any() ?  restrictions.License2User.Select(x=> new LicensingContracts_.LicenseRestriction() 
                { 
                   Restricted = restrictions.Restricted,
                   Condition = x.Condition,
                }).ToList() : null,
            };
        }
    }
}
