using System;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// A software release as returned by the server, including the software name.
    /// </summary>
    public class SoftwareRelease
    {
        public Guid SoftwareId { get; set; }
        /// <summary>
        /// Der eindeutige Name des Softwareprodukts.
        /// </summary>
        public string SoftwareName { get; set; }
        /// <summary>
        /// Die Version der Software z.B. "16.1"
        /// </summary>
        public string Version { get; set; }
    }
}
