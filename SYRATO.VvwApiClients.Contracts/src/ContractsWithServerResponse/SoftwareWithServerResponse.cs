/*
 * Wraps one software entry together with the server's success flag and message as one result.
 */
using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.ContractsWithServerResponse
{
    public class SoftwareWithServerResponse
    {
        public Software Software { get; set; }
        public ServerResponse ServerResponse { get; set; }
    }
}
