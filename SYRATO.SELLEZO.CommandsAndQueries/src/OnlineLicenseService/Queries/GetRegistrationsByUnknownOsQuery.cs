/*
 * Query typed to return a sequence of RegistrationDto, carrying an OS string and an array of known
 * build strings.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByUnknownOsQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        public string Os { get; }
        /// <summary>
        /// The array reference is stored, not copied, so later element changes by the caller remain
        /// visible here.
        /// </summary>
        public string[] KnownBuilds { get; }

        public GetRegistrationsByUnknownOsQuery(string os, string[] knownBuilds)
        {
            Os = os;
            KnownBuilds = knownBuilds;
        }
    }
}
