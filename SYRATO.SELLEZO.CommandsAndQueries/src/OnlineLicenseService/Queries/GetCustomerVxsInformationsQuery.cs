/*
 * Query typed to return VxsInfos, holding an OsaId and SellezoId copied out of an OsaSellezoDto.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerVxsInformationsQuery : IQuery<VxsInfos>
    {
        public Guid OsaId { get; }

        public string SellezoId { get; }

        /// <summary>
        /// Copies both values at construction, so later assignments to the source object's
        /// properties do not reach this query.
        /// </summary>
        public GetCustomerVxsInformationsQuery(OsaSellezoDto osaSellezoDto)
        {
            OsaId = osaSellezoDto.OsaId;
            SellezoId = osaSellezoDto.SellezoId;
        }
    }
}
