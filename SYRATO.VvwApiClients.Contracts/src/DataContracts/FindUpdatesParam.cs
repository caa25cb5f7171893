using System.Collections.Generic;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// Query parameter for FindUpdates.
    /// </summary>
    public class FindUpdatesParam
    {
        /// <summary>
        ///     Wer möchte wissen, welche Updates im VVW existieren?
        /// </summary>
        public CustomerId CustomerId { get; set; }

        /// <summary>
        ///     Welche Produkte sind bereits installiert?
        /// </summary>
        public IReadOnlyList<ReleaseIdentifier> Products { get; set; }
    }
}
