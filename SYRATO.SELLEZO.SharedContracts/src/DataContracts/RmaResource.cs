using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class RmaResource
    {
        [DataMember(Order = 1)]
        public Guid Key { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public List<string> AssignedPlanningGroupNames { get; set; }
    }
}
