/*
 * Query typed to return a sequence of AcceptanceProtocol, holding an OsaId and SellezoId taken
 * from an OsaSellezoDto.
 */
using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.LicensingContracts_;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomersAcceptanceProtocolsQuery : IQuery<IEnumerable<AcceptanceProtocol>>
    {
        /// <summary>
        /// Both properties have public setters, so either id can be overwritten after the
        /// constructor copies them in.
        /// </summary>
        public Guid OsaId { get; set; }

        public string SellezoId { get; set; }

        public GetCustomersAcceptanceProtocolsQuery(OsaSellezoDto sellezoOsaId)
        {
            SellezoId = sellezoOsaId.SellezoId;
            OsaId = sellezoOsaId.OsaId;
        }
    }
}
