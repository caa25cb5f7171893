/*
 * Query typed to return a LicensePackageDto, carrying one OsaSellezoDto stored by the constructor.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetConvertedLicensesQuery : IQuery<LicensePackageDto>
    {
        /// <summary>
        /// Get-only, so the reference is fixed after construction; null is not rejected.
        /// </summary>
        public OsaSellezoDto OsaSellezoDto { get; }

        public GetConvertedLicensesQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
