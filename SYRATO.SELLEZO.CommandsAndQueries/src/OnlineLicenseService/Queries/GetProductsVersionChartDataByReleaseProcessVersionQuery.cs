/*
 * Query typed to return a read-only list of ChartInformation, carrying a release candidate string
 * and an auto-update test version string.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetProductsVersionChartDataByReleaseProcessVersionQuery : IQuery<IReadOnlyList<ChartInformation>>
    {
        /// <summary>
        /// Same two-string signature as GetRegistrationsByReleaseProcessVersionQuery; both values
        /// are stored unchecked and are read-only afterward.
        /// </summary>
        public GetProductsVersionChartDataByReleaseProcessVersionQuery(string releaseCandidate, string autoUpdateTestVersion)
        {
            ReleaseCandidate = releaseCandidate;
            AutoUpdateTestVersion = autoUpdateTestVersion;
        }

        public string ReleaseCandidate { get; }
        public string AutoUpdateTestVersion { get; }
    }
}
