using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class HardwareDto
    {
        [DataMember(Order = 1)]
        public string CpuName { get; set; }
        [DataMember(Order = 2)]
        public string NumberOfCores { get; set; }
        [DataMember(Order = 3)]
        public string NumberOfLogicalProcessors { get; set; }
        [DataMember(Order = 4)]
        public string TotalMemory { get; set; }
    }
}
