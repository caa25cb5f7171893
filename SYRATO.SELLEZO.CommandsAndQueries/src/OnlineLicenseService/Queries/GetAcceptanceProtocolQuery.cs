/*
 * Query typed to return an AcceptanceProtocol, keyed by a Guid.
 */
using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetAcceptanceProtocolQuery : IQuery<AcceptanceProtocol>
    {
        /// <summary>
        /// Publicly settable, so the Guid can be changed after construction.
        /// </summary>
        public Guid Id { get; set; }

        public GetAcceptanceProtocolQuery(Guid id)
        {
            Id = id;
        }
    }
}
