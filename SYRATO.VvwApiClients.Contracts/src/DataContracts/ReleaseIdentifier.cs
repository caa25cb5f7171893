using System;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// SoftwareId and Version together identify one release.
    /// </summary>
    public class ReleaseIdentifier
    {
        /// <summary>
        /// Leaves SoftwareId at Guid.Empty and Version at null.
        /// </summary>
        public ReleaseIdentifier()
        {
            // Only for deserializing
        }

        /// <summary>
        /// Version is stored as given, with no check for null or format.
        /// </summary>
        public ReleaseIdentifier(Guid softwareId, string version)
        {
            SoftwareId = softwareId;
            Version = version;
    }
        /// <summary>
        ///     Eindeutige ID der Software.
        ///     z.B. "e0c5f06c-89d2-4a60-8f0b-0330f93a0a01"
        /// </summary>
        public Guid SoftwareId { get; set; }

        /// <summary>
        ///     Versionsnummer der Software.
        /// </summary>
        public string Version { get; set; }
    }
}
