using SYRATO.VvwApiClients.Contracts.OperationContracts;
using System.Collections.Generic;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// Parameter for SignalBreakingChange, recording which releases of other software are affected
    /// by a release.
    /// </summary>
    public class BreakingChangeParam : IParam
    {
        /// <summary>
        /// Release, dem die <see cref="ReleasesWithHighestAffectedVersion"/> als known_issues hinzugefügt werden sollen.
        /// </summary>
        public ReleaseIdentifier         ReleaseIdentifier                { get; set; }

        /// <summary>
        /// Eine <see cref="ReleaseIdentifier"/> pro Software, die die betroffenen Versionen enthalten.
        /// Uns interessiert nur die höchste betroffene Version pro betroffener Software.
        /// </summary>
        public IEnumerable<ReleaseIdentifier> ReleasesWithHighestAffectedVersion { get; set; }
    }
}
