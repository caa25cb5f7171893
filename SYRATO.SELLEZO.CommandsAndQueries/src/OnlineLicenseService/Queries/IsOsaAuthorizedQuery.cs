/*
 * CQRS query that carries one OsaId Guid, fixed at construction, and asks for a bool answer about
 * it.
 */
using System;

using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class IsOsaAuthorizedQuery : IQuery<bool>
    {
        public Guid OsaId { get; }

        public IsOsaAuthorizedQuery(Guid osaId)
        {
            OsaId = osaId;
        }
    }
}
