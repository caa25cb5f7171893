/*
 * Carries a read-only list of SyncUpdateRightsToOlsData items, a type from the OlsSyncClient
 * shared contracts, inside one serializable ICommand.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using SYRATO.OlsSyncClient.SharedContracts.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddOrUpdateDeltaUpdatePermissionsCommand : ICommand
    {
        /// <summary>
        /// UpdateAllUpdatePermissionsCommand takes the same list type; the command class is what
        /// separates the two requests.
        /// </summary>
        [DataMember]
        public IReadOnlyList<SyncUpdateRightsToOlsData> SyncUpdateRightsToOlsData { get; }

        public AddOrUpdateDeltaUpdatePermissionsCommand(IReadOnlyList<SyncUpdateRightsToOlsData> syncUpdateRightsToOlsData)
        {
            SyncUpdateRightsToOlsData = syncUpdateRightsToOlsData;
        }
    }
}
