using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class RmaResourceResponse
    {
        [DataMember(Order = 1)]
        public List<RmaResource> Item { get; set; }
    }
}
