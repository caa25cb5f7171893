/*
 * Carries three strings, the release candidate, the auto-update test version and the creator, as
 * serialized members of one ICommand.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{

    [DataContract]
    public class CreateReleaseProcessCommand : ICommand
    {
        [DataMember]
        public string ReleaseCandidate { get; }

        /// <summary>
        /// This is the only member with a public setter, so the test version can be changed after
        /// construction while the other two stay fixed.
        /// </summary>
        [DataMember]
        public string AutoUpdateTestVersion { get; set; }

        [DataMember]
        public string CreatedBy { get; }


        public CreateReleaseProcessCommand(string releaseCandidate, string autoUpdateTestVersion, string createdBy)
        {
            ReleaseCandidate = releaseCandidate;
            AutoUpdateTestVersion = autoUpdateTestVersion;
            CreatedBy = createdBy;
        }
    }
}
