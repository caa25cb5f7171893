/*
 * Combines a read-only list of software entries with the server's success flag and message in one
 * result.
 */
using System.Collections.Generic;
using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.ContractsWithServerResponse
{
    public class SoftwareListWithServerResponse
    {
        public IReadOnlyList<Software> Softwares { get; set; }
        public ServerResponse ServerResponse { get; set; }
    }
}
