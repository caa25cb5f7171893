/*
 * Pairs a customer number with a last communication timestamp that may be null, as a plain class.
 */
using System;

namespace SYRATO.OlsSyncClient.SharedContracts.DataContracts
{
    public class SyncSellezoAdressGroupToPmtData
    {
        public int CustomerNumber { get; set; }
        public DateTime? LastCommunicationTimeStamp { get; set; }
    }
}
