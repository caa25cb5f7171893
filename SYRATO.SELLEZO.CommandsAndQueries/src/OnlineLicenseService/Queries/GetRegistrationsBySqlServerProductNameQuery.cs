/*
 * Query typed to return a sequence of RegistrationDto, carrying one SqlSystemrelease value.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsBySqlServerProductNameQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        /// <summary>
        /// Fixed after construction; the constructor makes no null check.
        /// </summary>
        public SqlSystemrelease SqlSystemrelease { get; }

        public GetRegistrationsBySqlServerProductNameQuery(SqlSystemrelease sqlSystemrelease)
        {
            SqlSystemrelease = sqlSystemrelease;
        }
    }
}
