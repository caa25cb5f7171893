/*
 * Exposes DbLicenseFunctions through IDbLicenseFunctionsProxy, creating a new instance on each
 * call from the supplied connection string and returning its active licenses changed since
 * lastChanged.
 */
using System;
using System.Collections.Generic;

using SYRATO.Licensing;
using SYRATO.Licensing.DataContracts;
using SYRATO.SELLEZO.DataAccess_.OperationContracts;

namespace SYRATO.SELLEZO.DataAccess_.Components
{
    public class DbLicenseFunctionsProxy : IDbLicenseFunctionsProxy
    {
        public IEnumerable<LicenseInfoWithUserRestriction> GetActiveLicenses(DateTime lastChanged, string connectionString)
        {
            var licenseFunctions = new DbLicenseFunctions(connectionString);
            return licenseFunctions.GetActiveLicenses(lastChanged);
        }
    }
}
