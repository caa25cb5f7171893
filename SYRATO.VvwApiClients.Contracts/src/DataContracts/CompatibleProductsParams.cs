/*
 * Result types for compatibility queries: a release paired with one file, and a success flag,
 * reason text and list of such pairs.
 */
using System.Collections.Generic;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class ReleaseIdentifierWithFiles
    {
        public ReleaseIdentifier ReleaseIdentifier { get; set; }
        public File File { get; set; }
    }

    public class CompatibleProductsResult
    {
        public bool Success { get; set; }
        public string ReasonMessage { get; set; }
        /// <summary>
        /// Starts as an empty list, so a newly constructed result can be enumerated without a null
        /// check.
        /// </summary>
        public IEnumerable<ReleaseIdentifierWithFiles> ReleaseIdentifierWithFiles { get; set; } = new List<ReleaseIdentifierWithFiles>();
    }
}
