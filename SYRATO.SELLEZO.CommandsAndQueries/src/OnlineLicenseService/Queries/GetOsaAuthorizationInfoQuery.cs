/*
 * Query typed to return an AuthorizationInfo, keyed by a Guid OsaId that is fixed once the
 * constructor runs.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetOsaAuthorizationInfoQuery : IQuery<AuthorizationInfo>
    {
        public Guid OsaId { get; }

        public GetOsaAuthorizationInfoQuery(Guid osaId)
        {
            OsaId = osaId;
        }
    }
}
