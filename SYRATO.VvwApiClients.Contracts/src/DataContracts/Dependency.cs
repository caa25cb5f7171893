using System;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    ///     Definiert das Verhältnis zwischen zwei SoftwareReleases.
    ///     Ein SoftwareRelease "releaseIdentifier" benötigt zum einwandfreien Funktionieren eine andere Software mit
    ///     der Version zwischen oder gleich MinVersion und MaxVersion.
    /// </summary>
    public class Dependency
    {
        /// <summary>
        /// Each new instance gets a fresh random id, which deserialization overwrites when the id
        /// is present in the data.
        /// </summary>
        public Guid DependencyId { get; set; } = Guid.NewGuid();
        /// <summary>
        /// The software depended on.
        /// </summary>
        public Guid SoftwareId { get; set; }
        /// <summary>
        /// Version of the software this entry refers to.
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Meist von der <see cref="SoftwareId"/> abhängig. Hält den Name der Software oder des Products fest.
        /// </summary>
        public string DependencyName { get; set; }
        /// <summary>
        /// Inclusive lower bound of the accepted version range.
        /// </summary>
        public string MinVersion { get; set; }
        /// <summary>
        /// Inclusive upper bound of the accepted version range.
        /// </summary>
        public string MaxVersion { get; set; }
    }
}
