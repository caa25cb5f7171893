/*
 * CQRS query that returns a read-only list of RegistrationDto for one Guid.
 */
using System;
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public  class GetWarningResultQuery : IQuery<IReadOnlyList<RegistrationDto>>
    {
        public GetWarningResultQuery(Guid guid)
        {
            Guid = guid;
        }

        /// <summary>
        /// The private setter means only this class can change the value, and only the constructor
        /// does.
        /// </summary>
        public Guid Guid { get; private set; }
    }
}
