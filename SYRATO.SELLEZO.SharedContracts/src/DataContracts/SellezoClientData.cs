using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    /// <summary>
    /// What the ClientService keeps between starts: the scheduled tasks it watches.
    /// </summary>
    [DataContract]
    public class SellezoClientData
    {
        [DataMember(Order = 1)]
        public List<string> TasksToWatch { get; set; } = new List<string>();
    }
}
