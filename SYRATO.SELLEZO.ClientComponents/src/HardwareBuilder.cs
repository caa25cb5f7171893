/*
 * Reads CPU and memory figures through WMI and returns them as strings in a HardwareDto. Both
 * helpers use only the first instance a query returns. If a query fails or returns nothing (First
 * then throws), the whole result falls back to empty strings.
 */
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Common.Logging;
using System;
using System.Linq;
using System.Management;

namespace SYRATO.SELLEZO.ClientComponents_;

public class HardwareBuilder : IHardwareBuilder
{
    private readonly ILog _log = LogManager.GetLogger<HardwareBuilder>();

    public HardwareDto GetHardware()
    {
        try
        {
            var (cpuName, numberOfCores, numberOfLogicalProcessors) = GetProcessorInfos();

            var totalMemory = GetTotalMemory();

            return new HardwareDto
            {
                CpuName = cpuName,
                NumberOfCores = numberOfCores,
                NumberOfLogicalProcessors = numberOfLogicalProcessors,
                TotalMemory = totalMemory
            };
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("Fehler beim Abrufen der Hardware-Informationen"), ex);

            return new HardwareDto
            {
                CpuName = string.Empty,
                NumberOfCores = string.Empty,
                NumberOfLogicalProcessors = string.Empty,
                TotalMemory = string.Empty
            };
        }
    }

    private static string GetTotalMemory()
    {
        using var searcherMem = new ManagementObjectSearcher("SELECT EndingAddress FROM Win32_MemoryArray");
        var collectionMem = searcherMem.Get().Cast<ManagementObject>();
        var firstMem = collectionMem.First();
        // Convert.ToInt64 reads the WMI EndingAddress value; integer division by 1,000,000 then
        // truncates, so 16777215 gives 16 and the text "16 GB".
        var bytes = Convert.ToInt64(firstMem["EndingAddress"]);
        var memory = bytes / (1000*1000);
        return $"{memory} GB";
    }

    private static (string, string, string) GetProcessorInfos()
    {
        using var searcherCpu = new ManagementObjectSearcher("SELECT Name, NumberOfCores, NumberOfLogicalProcessors FROM Win32_Processor");
        var collectionCpu = searcherCpu.Get().Cast<ManagementObject>();
        // Only the first processor instance is read, so with several CPU packages the counts
        // describe just one of them. Convert.ToString turns a null property into an empty string.
        var firstCpu = collectionCpu.First();

        var cpuName = Convert.ToString(firstCpu["Name"]);
        var numberOfCores = Convert.ToString(firstCpu["NumberOfCores"]);
        var numberOfLogicalProcessors = Convert.ToString(firstCpu["NumberOfLogicalProcessors"]);
        return (cpuName, numberOfCores, numberOfLogicalProcessors);
    }
}
