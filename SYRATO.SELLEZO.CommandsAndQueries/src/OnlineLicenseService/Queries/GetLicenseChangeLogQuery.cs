/*
 * Query typed to return a read-only list of LicenseChangeLogDto, carrying one OsaSellezoDto.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetLicenseChangeLogQuery : IQuery<IReadOnlyList<LicenseChangeLogDto>>
    {
        /// <summary>
        /// A public readonly field rather than a property; it can be assigned only in the
        /// constructor.
        /// </summary>
        public readonly OsaSellezoDto OsaMachineDto;

        public GetLicenseChangeLogQuery(OsaSellezoDto osaMachineDto)
        {
            OsaMachineDto = osaMachineDto;
        }
    }
}
