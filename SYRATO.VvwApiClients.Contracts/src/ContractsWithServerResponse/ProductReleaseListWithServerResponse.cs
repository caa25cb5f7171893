/*
 * Pairs a read-only list of product releases with the server's success flag and message as one
 * result.
 */
using System.Collections.Generic;
using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.ContractsWithServerResponse
{
    public class ProductReleaseListWithServerResponse
    {
        public IReadOnlyList<ProductRelease> Softwares { get; set; }
        public ServerResponse ServerResponse { get; set; }
    }
}
