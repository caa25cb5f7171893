/*
 * Pairs a release with the ReleaseLevel passed to ChangeReleaseLevel.
 */
namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class ChangeReleaseLevelParam
    {
        public ReleaseIdentifier ReleaseIdentifier { get; set; }
        public ReleaseLevel ReleaseLevel { get; set; }
    }
}
