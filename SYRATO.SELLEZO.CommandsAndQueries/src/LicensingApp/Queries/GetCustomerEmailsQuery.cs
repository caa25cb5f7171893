/*
 * CQRS query for a CustomerEmails result keyed by an OsaId Guid. The Guid has a public setter, so
 * it can change after construction.
 */
using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetCustomerEmailsQuery : IQuery<CustomerEmails>
    {
        public Guid OsaId { get; set; }

        public GetCustomerEmailsQuery(Guid osaId)
        {
            OsaId = osaId;
        }
    }
}
