/*
 * Declares a test call, full and incremental uploads of update-permission records, and reads that
 * return all permission and address-group records.
 */
using System.Collections.Generic;
using SYRATO.OlsSyncClient.SharedContracts.DataContracts;

namespace SYRATO.OlsSyncClient.SharedContracts.OperationContracts
{
    public interface IOnlineLicenseServiceSync
    {
        bool SyncTest();
        /// <summary>
        /// The full and incremental uploads take the same record type and report their outcome only
        /// as a bool.
        /// </summary>
        bool SyncAllUpdatePermissions(IEnumerable<SyncUpdateRightsToOlsData> syncData);
        bool SyncIncrementalUpdatePermissions(IEnumerable<SyncUpdateRightsToOlsData> syncData);
        IEnumerable<SyncUpdateRightsToOlsData> GetAllUpdatePermissions();
        IEnumerable<SyncSellezoAdressGroupToPmtData> GetAllAdressGroupSyncData();
    }
}
