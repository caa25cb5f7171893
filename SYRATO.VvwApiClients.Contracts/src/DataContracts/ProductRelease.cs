using SYRATO.VvwApiClients.Contracts.OperationContracts;
using System;
using System.Collections.Generic;
using System.IO;
using SYRATO.VvwApiClients.Contracts.DataContracts.QueryParams;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// A product release as returned by the server, with its flags and release level.
    /// </summary>
    public class ProductRelease 
    {
        public Guid ProductId { get; set; }
        /// <summary>
        ///     Der eindeutige Name des Produkts
        ///     z.B. "Ideogramm-Excelimport"
        /// </summary>
        public string ProductName { get; set; }

        public DateTime BuildDate { get; set; }

        /// <summary>
        /// Null while the release has not been released.
        /// </summary>
        public DateTime? ReleaseDate { get; set; }

        /// <summary>
        ///     Versionsnummer
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Kept only for compatibility; readers should use File.
        /// </summary>
        [Obsolete("Files won't be filled anymore. Use File instead")]
        public IEnumerable<File> Files {get; set;}

        /// <summary>
        /// The single file of this release.
        /// </summary>
        public File File { get; set; }

        /// <summary>
        /// Gesetzt, wenn es für Kunden sichtbar sein soll.
        /// </summary>
        public bool IsCustomerRelevant { get; set; }

        /// <summary>
        /// Gibt an, ob das Release ein Setup hat.
        /// </summary>
        public bool HasSetup { get; set; }

        /// <summary>
        /// Index für zentrale VVW-OSA-Dienste, die zentral laufen müssen
        /// </summary>
        public bool IsCentralService { get; set; }

        /// <summary>
        ///     Der "Freigabe Status", der aussagt, wie "fertig" und "gut getestet" das Produkt ist.
        /// </summary>
        public ReleaseLevel ReleaseLevel { get; set; }
    }
}
