/*
 * Query typed to return a nullable DateTime, carrying one OsaSellezoDto fixed at construction.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetLicenseInitDateQuery : IQuery<DateTime?>
    {
        public OsaSellezoDto OsaSellezoDto { get; }

        public GetLicenseInitDateQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
