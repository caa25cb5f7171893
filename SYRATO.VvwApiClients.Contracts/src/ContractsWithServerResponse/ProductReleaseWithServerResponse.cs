/*
 * Wraps a single product release together with the server's success flag and message as one
 * result.
 */
using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.ContractsWithServerResponse
{
    public class ProductReleaseWithServerResponse
    {
        public ProductRelease ProductRelease { get; set; }
        public ServerResponse ServerResponse { get; set; }
    }
}
