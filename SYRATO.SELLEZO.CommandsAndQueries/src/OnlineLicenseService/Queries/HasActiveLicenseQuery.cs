using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class HasActiveLicenseQuery : IQuery<bool>
    {
        private readonly Guid _osaId;

        public Guid OsaId => _osaId;
        public string SellezoId { get; }
        public int LicenseId { get; set; }

        /// <summary>
        /// Reads osaSellezoDto right away, so a null argument throws NullReferenceException, not
        /// ArgumentNullException.
        /// </summary>
        public HasActiveLicenseQuery(OsaSellezoDto osaSellezoDto, int licenseId)
        {
            _osaId = osaSellezoDto.OsaId;
            SellezoId = osaSellezoDto.SellezoId;
            LicenseId = licenseId;
        }

        public HasActiveLicenseQuery(Guid osaId, string sellezoId, int licenseId)
        {
            _osaId = osaId;
            SellezoId = sellezoId;
            LicenseId = licenseId;
        }

        /// <summary>
        /// Used when only the license is known: OsaId becomes Guid.Empty and SellezoId becomes null.
        /// </summary>
        public HasActiveLicenseQuery(int licenseId)
        {
            _osaId = new Guid();
            SellezoId = null;
            LicenseId = licenseId;
        }
    }
}
