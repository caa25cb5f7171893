using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.LicensingContracts_;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    internal class GetLicensesRestrictionsQueryHandler : IQueryHandler<GetLicensesRestrictionsQuery, List<LicenseWithRestrictions>>
    {
        private readonly IContextFactory _contextFactory;

        /// <summary>
        /// ist der Konstruktor für die KLasse
        /// </summary>
        public GetLicensesRestrictionsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Diese Funktion fasst alle relevanten Felder von LicenseRestriction und LicenseUser2 zusammen 
        /// </summary>
        /// <param name="query">ist leer</param>
        /// <returns>eine Liste mit den Objekten LicenseWithRestrictions</returns>
        public List<LicenseWithRestrictions> Handle(GetLicensesRestrictionsQuery query)
        {
            using var context = _contextFactory.CreateNonTrackingContext<SellezoContext>();

            // ToList loads all restrictions with their users first, because GetUserRestriction in
            // the projection cannot be translated to SQL.
            var test = context.LicenseRestriction
                .Include(x => x.License2User)
                .ToList()
                .Select(x => new LicenseWithRestrictions
                {
                    LicenseId = x.LicenseId,
                    Restrictions = GetUserRestriction(x.License2User, x.Restricted)
                }).ToList();

            return test;
        }

        /// <summary>
        /// Each user row becomes one restriction with the parent's flag; unlike the single-license
        /// query, no users yields an empty list.
        /// </summary>
        private List<LicensingContracts_.LicenseRestriction> GetUserRestriction(IEnumerable<License2User> license2User, bool restricted)
        {
            return license2User.Select(x => new LicensingContracts_.LicenseRestriction
            {
                 Restricted = restricted,
                 Condition = x.Condition
            }).ToList();
        }
    }
}
