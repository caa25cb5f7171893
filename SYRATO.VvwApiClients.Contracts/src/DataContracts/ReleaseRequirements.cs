using SYRATO.VvwApiClients.Contracts.OperationContracts;
using System.Collections.Generic;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// Eine Zusammenfassung aller Datenobjekte, die für ein Produktrelease notwendig sind.
    /// </summary>
    public class ReleaseRequirements
    {
        /// <summary>
        /// Vollständige Liste der Softwarerequirements
        /// </summary>
        public IReadOnlyList<Dependency> SoftwareDependencies { get; set; }

        /// <summary>
        /// Vollständige Liste der Produktrequirements
        /// </summary>
        public IReadOnlyList<Dependency> ProductDependencies { get; set; }

        /// <summary>
        /// Vollständige Liste der Produktreleases
        /// </summary>
        public IReadOnlyList<ProductRelease> ProductReleases { get; set; }
    }
}
