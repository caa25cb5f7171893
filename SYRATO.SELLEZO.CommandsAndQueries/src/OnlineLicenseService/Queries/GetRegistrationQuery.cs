/*
 * Query typed to return one RegistrationDto, holding OsaId and SellezoId copied from an
 * OsaSellezoDto.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationQuery : IQuery<RegistrationDto>
    {
        public Guid OsaId { get; }

        public string SellezoId { get; }

        /// <summary>
        /// Only the two ids are kept, not the source object itself.
        /// </summary>
        public GetRegistrationQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaId = osaSellezoDto.OsaId;
            SellezoId = osaSellezoDto.SellezoId;
        }
    }
}
