/*
 * Query typed to return a ReleaseProcess, carrying a release candidate string and an auto-update
 * test version string.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerCountByReleaseProcessVersionQuery : IQuery<ReleaseProcess>
    {
        /// <summary>
        /// Takes the same two strings as GetRegistrationsByReleaseProcessVersionQuery; both are
        /// stored unchecked and are read-only afterward.
        /// </summary>
        public GetCustomerCountByReleaseProcessVersionQuery(string releaseCandidate, string autoUpdateTestVersion)
        {
            ReleaseCandidate = releaseCandidate;
            AutoUpdateTestVersion = autoUpdateTestVersion;
        }

        public string ReleaseCandidate { get; }
        public string AutoUpdateTestVersion { get; }
    }
}
