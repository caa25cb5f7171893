/*
 * Query typed to return a sequence of LicensePackageDto, keyed by a Guid OsaId alone.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetLicensePackagesQuery : IQuery<IEnumerable<LicensePackageDto>>
    {
        /// <summary>
        /// Private setter: only code inside this class can change it.
        /// </summary>
        public Guid OsaId { get; private set; }

        public GetLicensePackagesQuery(Guid osaId)
        {
            OsaId = osaId;
        }
    }
}
