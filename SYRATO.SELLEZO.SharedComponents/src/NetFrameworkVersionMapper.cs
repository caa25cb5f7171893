/*
 * Turns .NET Framework registry release keys into version labels and applies that mapping to chart
 * entries.
 */
namespace SYRATO.SELLEZO.SharedComponents_
{
    using System.Collections.Generic;
    using System.Linq;
    using Common.Logging;
    using SYRATO.LicensingContracts_;
    using SYRATO.SELLEZO.OperationContracts_.Shared;

    public class NetFrameworkVersionMapper : INetFrameworkVersionMapper
    {
        private readonly ILog _log = LogManager.GetLogger<NetFrameworkVersionMapper>();

        /// <summary>
        /// Thresholds are minimum keys checked from the newest version down, and the first match
        /// wins: 461814 fails 528040 but passes 461808, so it yields "4.7.2". Any key of 528040 or
        /// more gives "4.8 or later", and anything below 378389, including zero or negatives,
        /// reaches the final message.
        /// </summary>
        public string CheckFor45PlusVersion(int releaseKey)
        {
            if (releaseKey >= 528040)
            {
                return "4.8 or later";
            }

            if (releaseKey >= 461808)
            {
                return "4.7.2";
            }

            if (releaseKey >= 461308)
            {
                return "4.7.1";
            }

            if (releaseKey >= 460798)
            {
                return "4.7";
            }

            if (releaseKey >= 394802)
            {
                return "4.6.2";
            }

            if (releaseKey >= 394254)
            {
                return "4.6.1";
            }

            if (releaseKey >= 393295)
            {
                return "4.6";
            }

            if (releaseKey >= 379893)
            {
                return "4.5.2";
            }

            if (releaseKey >= 378675)
            {
                return "4.5.1";
            }

            if (releaseKey >= 378389)
            {
                return "4.5";
            }

            // This line should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "No 4.5 or later version detected";
        }

        /// <summary>
        /// Each entry keeps its Amount while its integer LabelText becomes a version label, so
        /// {Amount 5, LabelText 394802} turns into {Amount 5, LabelText "4.6.2"}; order is kept,
        /// entries with equal labels are not merged, and ToArray builds the result at once.
        /// </summary>
        public IReadOnlyList<ChartInformation> DictionaryKeyConverter(IReadOnlyList<NetFramworkChartInformation> chartInformations)
        {
            return chartInformations.Select(x => new ChartInformation
                {
                    Amount = x.Amount,
                    LabelText = CheckFor45PlusVersion(x.LabelText)
                })
                .ToArray();
        }
    }
}
