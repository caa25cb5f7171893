/*
 * Query typed to return a read-only list of CustomerConfiguredConnection, identified by a Guid
 * OsaId and a string SellezoId.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerConfiguredConnectionsQuery : IQuery<IReadOnlyList<CustomerConfiguredConnection>>
    {
        public Guid OsaId { get; }
        public string SellezoId { get; }

        /// <summary>
        /// Both values are stored exactly as given and neither is validated; the properties are
        /// read-only afterward.
        /// </summary>
        public GetCustomerConfiguredConnectionsQuery(Guid osaId, string sellezoId)
        {
            OsaId = osaId;
            SellezoId = sellezoId;
        }
    }
}
