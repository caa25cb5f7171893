using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Hardware
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string CpuName { get; set; }
        public string NumberOfCores { get; set; }
        public string NumberOfLogicalProcessors { get; set; }
        public string TotalMemory { get; set; }
    }
}
