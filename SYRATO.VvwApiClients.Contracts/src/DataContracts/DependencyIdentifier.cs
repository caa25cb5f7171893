/*
 * Passed to RemoveDependency; names the release and the SoftwareId of the dependency on it.
 */
using System;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class DependencyIdentifier : IParam
    {
        public ReleaseIdentifier ReleaseIdentifier { get; set; }
        public Guid SoftwareId { get; set; }
    }
}
