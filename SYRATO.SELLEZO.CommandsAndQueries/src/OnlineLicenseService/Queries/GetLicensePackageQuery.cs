/*
 * Query typed to return a LicensePackageDto, holding OsaId and SellezoId copied from an
 * OsaSellezoDto plus a Verified flag.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetLicensePackageQuery : IQuery<LicensePackageDto>
    {
        public Guid OsaId { get; }

        public string SellezoId { get; }

        public bool Verified { get; }

        /// <summary>
        /// Copies the two ids rather than keeping the source object, so later assignments to it do
        /// not affect this query.
        /// </summary>
        public GetLicensePackageQuery(OsaSellezoDto osaSellezoDto, bool verified)
        {
            OsaId = osaSellezoDto.OsaId;
            SellezoId = osaSellezoDto.SellezoId;
            Verified = verified;
        }
    }
}
