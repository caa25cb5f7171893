using System;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// Parameter for registering a new software through AddSoftware or a bulk import.
    /// </summary>
    public class SoftwareParam : IParam
    {
        /// <summary>
        ///     Der eindeutige Name des Produkts
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Free text; no set of allowed values is fixed here.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        ///     Die OSA ID der Software
        /// </summary>
        public Guid Id { get; set; }
    }
}
