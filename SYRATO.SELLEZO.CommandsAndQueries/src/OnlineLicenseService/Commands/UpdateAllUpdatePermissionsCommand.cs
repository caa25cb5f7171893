/*
 * Carries a read-only list of SyncUpdateRightsToOlsData in a data-contract ICommand.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using SYRATO.OlsSyncClient.SharedContracts.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateAllUpdatePermissionsCommand : ICommand
    {
        /// <summary>
        /// Uses the same element type as the delta-permission command's list but is named
        /// SyncUpdateRightsToOls, so the serialized member names of the two commands differ.
        /// </summary>
        [DataMember]
        public IReadOnlyList<SyncUpdateRightsToOlsData> SyncUpdateRightsToOls { get; }

        public UpdateAllUpdatePermissionsCommand(IReadOnlyList<SyncUpdateRightsToOlsData> syncUpdateRightsToOls)
        {
            SyncUpdateRightsToOls = syncUpdateRightsToOls;
        }
    }
}
