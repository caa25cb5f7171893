/*
 * Wraps a single software release together with the server's success flag and message as one
 * result.
 */
using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.ContractsWithServerResponse
{
    public class SoftwareReleaseWithServerResponse
    {
        public SoftwareRelease SoftwareRelease { get; set; }
        public ServerResponse ServerResponse { get; set; }
    }
}
