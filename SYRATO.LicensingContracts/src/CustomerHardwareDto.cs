/*
 * Carries a machine's CPU name, core count, logical-processor count and total memory as a data
 * contract, with every figure held as a string.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public  class CustomerHardwareDto
    {
        /// <summary>
        /// A new Guid is assigned when the object is constructed, so each fresh instance starts
        /// with a distinct Id.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid Id { get; set; } = Guid.NewGuid();

        [DataMember(Order = 2)]
        public  string CpuName { get; set; }

        [DataMember(Order = 3)]
        public  string NumberOfCores { get; set; }

        [DataMember(Order = 4)]
        
        public  string NumberOfLogicalProcessors { get; set; }

        [DataMember(Order = 5)]
        public  string TotalMemory { get; set; }

       
    }
}
