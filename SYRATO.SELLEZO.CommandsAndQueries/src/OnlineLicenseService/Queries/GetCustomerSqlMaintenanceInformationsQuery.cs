/*
 * Query typed to return CustomerSqlMaintenanceInformation, identified by a Guid OsaId and a string
 * SellezoId.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerSqlMaintenanceInformationsQuery : IQuery<CustomerSqlMaintenanceInformation>
    {
        public Guid OsaId { get; }

       public string SellezoId { get; }

        /// <summary>
        /// Takes the two ids separately, whereas GetCustomerVxsInformationsQuery unpacks them from
        /// an OsaSellezoDto; neither is validated.
        /// </summary>
        public GetCustomerSqlMaintenanceInformationsQuery(Guid osaId, string sellezoId)
        {
            OsaId = osaId;
            SellezoId = sellezoId;
        }
    }
}
