/*
 * Describes a dependency of one release on a target software within a minimum and maximum version,
 * and lets callers reject a self-dependency before sending it.
 */
using System;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class DependencyParam : IParam
    {
        public ReleaseIdentifier ReleaseIdentifier { get; set; }
        public Guid TargetSoftware { get; set; }

        public string MinVersion { get; set; }
        public string MaxVersion { get; set; }

        /// <summary>
        ///     Wirft einen Fehler, wenn die Dependency nicht valide ist
        /// </summary>
        public void Validate()
        {
            // Compares only the software Guid, not versions, so version 1.0 depending on 2.0 of
            // the same software also throws; a null ReleaseIdentifier throws
            // NullReferenceException here instead.
            if (ReleaseIdentifier.SoftwareId == TargetSoftware)
                throw new Exception("Eine Software darf nicht von sich selbst abhängig sein.");
        }
    }
}
