/*
 * Carries the success flag and message the server returns for an operation.
 */
namespace SYRATO.VvwApiClients.Contracts.ContractsWithServerResponse
{
    public class ServerResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
