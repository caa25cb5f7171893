/*
 * WCF contract for syncing update permissions. It sends a full or incremental set, reads all
 * permissions back and reads address group sync data. SyncTest takes nothing and returns a bool.
 */
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.OlsSyncClient.SharedContracts.DataContracts;

namespace SYRATO.LicensingContracts_
{
    [ServiceContract]
    public interface IOnlineLicenseServiceSync
    {
        [OperationContract]
        bool SyncTest();

        /// <summary>
        /// The full and incremental syncs take the same element type that GetAllUpdatePermissions
        /// returns, so a set read back can be sent again.
        /// </summary>
        [OperationContract]
        bool SyncAllUpdatePermissions(IEnumerable<SyncUpdateRightsToOlsData> syncData);

        [OperationContract]
        bool SyncIncrementalUpdatePermissions(IEnumerable<SyncUpdateRightsToOlsData> syncData);

        [OperationContract]
        IEnumerable<SyncUpdateRightsToOlsData> GetAllUpdatePermissions();

        [OperationContract]
        IEnumerable<SyncSellezoAdressGroupToPmtData> GetAllAdressGroupSyncData();
    }
}
