/*
 * Query typed to return a sequence of RegistrationDto, carrying a Systemrelease value and a
 * boolean flag.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByOsQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        public Systemrelease Os { get; }

        public bool OnlyActiveClients { get; }

        /// <summary>
        /// Both arguments are stored without validation and are read-only once the constructor has
        /// run.
        /// </summary>
        public GetRegistrationsByOsQuery(Systemrelease os, bool onlyActiveClients)
        {
            Os = os;
            OnlyActiveClients = onlyActiveClients;
        }
    }
}
