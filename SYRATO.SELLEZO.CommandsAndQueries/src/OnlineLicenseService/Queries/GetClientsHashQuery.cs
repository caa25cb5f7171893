/*
 * Query typed to return a string, carrying one OsaSellezoDto set once by the constructor without a
 * null check.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetClientsHashQuery : IQuery<string>
    {
        public OsaSellezoDto OsaSellezoDto { get; }

        public GetClientsHashQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
