using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetUseOldLicenseMethodQuery : IQuery<bool>
    {
        /// <summary>
        /// The constructor is private so that Create has to be used, and Create rejects a null
        /// OsaSellezoDto before any instance exists.
        /// </summary>
        private GetUseOldLicenseMethodQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }

        public OsaSellezoDto OsaSellezoDto { get; }

        public static GetUseOldLicenseMethodQuery Create(OsaSellezoDto osaSellezoDto)
        {
            if (osaSellezoDto == null)
            {
                // Throwing here means handlers never see a query whose OsaSellezoDto is null.
                throw new ArgumentNullException(nameof(osaSellezoDto));
            }

            return new GetUseOldLicenseMethodQuery(osaSellezoDto);
        }
    }
}
