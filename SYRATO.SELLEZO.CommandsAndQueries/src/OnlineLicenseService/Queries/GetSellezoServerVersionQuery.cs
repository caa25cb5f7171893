/*
 * Query typed to return a string, carrying one OsaSellezoDto that the constructor stores unchecked
 * in a get-only property.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetSellezoServerVersionQuery : IQuery<string>
    {
        public GetSellezoServerVersionQuery(OsaSellezoDto osaSellezo)
        {
            OsaSellezo = osaSellezo;
        }

        public OsaSellezoDto OsaSellezo { get; }
    }
}
