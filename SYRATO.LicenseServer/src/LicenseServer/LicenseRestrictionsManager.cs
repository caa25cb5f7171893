/*
 * Loads license restriction data through the CQRS query processor. Load builds a query for one
 * license id, LoadAll builds a query for all licenses, and both return the processor's result as
 * it is.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.LicenseServer_
{
    class LicenseRestrictionsManager : ILicenseRestrictionsManager
    {
        private readonly IQueryProcessor _queryProcessor;

        public LicenseRestrictionsManager(IQueryProcessor queryProcessor)
        {
            _queryProcessor = queryProcessor;
        }

        public LicenseWithRestrictions Load(int licenseId)
        {
            var query = GetLicenseRestrictionsQuery.Create(licenseId);
            var licenseWithRestrictions = _queryProcessor.Process(query);

            return licenseWithRestrictions;
        }

        public List<LicenseWithRestrictions> LoadAll()
        {
            // LicenseServiceSignalR keeps this list and uses it for its per-user restriction
            // checks.
            var query = new GetLicensesRestrictionsQuery();
            var licenseWithRestrictions = _queryProcessor.Process(query);

            return licenseWithRestrictions;
        }
    }
}
