/*
 * Contract for reading active licenses with their user restrictions from the database given by a
 * connection string, filtered by a last-changed time.
 */
using System;
using System.Collections.Generic;
using SYRATO.Licensing.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.OperationContracts
{
    public interface IDbLicenseFunctionsProxy
    {
        IEnumerable<LicenseInfoWithUserRestriction> GetActiveLicenses(DateTime lastChanged, string connectionString);
    }
}
