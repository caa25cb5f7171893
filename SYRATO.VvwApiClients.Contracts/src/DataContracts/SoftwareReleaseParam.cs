using System;
using System.Collections.Generic;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// Parameter for adding a software release; ProductReleaseParam extends it with dates.
    /// </summary>
    public class SoftwareReleaseParam : IParam
    {
        /// <summary>
        /// Identifiziert eindeutig eine <see cref="SoftwareRelease"/>
        /// </summary>
        public ReleaseIdentifier ReleaseIdentifier { get; set; }

        /// <summary>
        /// Software, for which this release is compatible.
        /// If it is null, then it means: "will take all"
        /// Default: null
        /// </summary>
        public IEnumerable<Guid> SoftwareIdsToLimitCompatibilityFor { get; set; }

        /// <summary>
        /// BETA: Noch nicht in Nutzung, aber kann angegeben werden.
        /// </summary>
        public string Description { get; set; }
    }
}
