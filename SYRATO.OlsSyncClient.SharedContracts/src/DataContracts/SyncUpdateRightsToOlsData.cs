/*
 * Data contract pairing an id with a nullable update permission flag, serialized id first, flag
 * second.
 */
using System.Runtime.Serialization;

namespace SYRATO.OlsSyncClient.SharedContracts.DataContracts
{
    [DataContract]
    public class SyncUpdateRightsToOlsData
    {
        [DataMember(Order = 1)] public int PmtId { get; set; }
        [DataMember(Order = 2)] public bool? UpdatePermission { get; set; }
    }
}
