/*
 * Query typed to return a read-only list of RegistrationDto, carrying a release candidate string
 * and an auto-update test version string.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByReleaseProcessVersionQuery : IQuery<IReadOnlyList<RegistrationDto>>
    {
        /// <summary>
        /// Both strings are stored as given, null included, and cannot change afterward because the
        /// properties are get-only.
        /// </summary>
        public GetRegistrationsByReleaseProcessVersionQuery(string releaseCandidate, string autoUpdateTestVersion)
        {
            ReleaseCandidate = releaseCandidate;
            AutoUpdateTestVersion = autoUpdateTestVersion;
        }

        public string ReleaseCandidate { get; }
        public string AutoUpdateTestVersion { get; }
    }
}
