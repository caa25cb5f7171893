/*
 * Query typed to return a sequence of RegistrationDto, keyed by a Guid OsaId.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByOsaIdQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        /// <summary>
        /// Private setter: only this class can change it after construction.
        /// </summary>
        public Guid OsaId { get; private set; }

        public GetRegistrationsByOsaIdQuery(Guid osaId)
        {
            OsaId = osaId;
        }
    }
}
