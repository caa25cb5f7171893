using System;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// A software as returned by the server.
    /// </summary>
    public class Software
    {
        /// <summary>
        ///     Die OSA ID der Software
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        ///     Der eindeutige Name des Produkts
        /// </summary>
        public string Name { get; set; }

        public string Type { get; set; }
    }
}
