/*
 * Names one release and carries three flags for ChangeReleaseInfo, which answers with a product
 * release plus server response; the flags mirror the same-named properties of ProductRelease.
 */
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class ChangeReleaseInfoParam : IParam
    {
        public ReleaseIdentifier ReleaseIdentifier { get; set; }
        public bool HasSetup { get; set; }
        public bool IsCustomerRelevant { get; set; }
        public bool IsCentralService { get; set; }
    }
}
