using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.ViewModels
{
    /// <summary>
    /// Client data as the pages show it (mapped from the DTOs in AutoMapperConfig).
    /// </summary>
    public class ClientViewModel
    {
        public string MachineName { get; set; }
        public string UserDomainName { get; set; }
        public string UserName { get; set; }
        public string OsName { get; set; }
        public string OsVersion { get; set; }
        public bool OsIs64BitSystem { get; set; }
        public DateTime LastRefresh { get; set; }
        public string ConfiguredServerAddress { get; set; }
        public int NetFrameworkVersion { get; set; }
        public bool RegAsmPossible { get; set; }
        public HardwareViewModel Hardware { get; set; }
        public NetworkViewModel Network { get; set; }
        public SecurityViewModel Security { get; set; }
        public List<SoftwareViewModel> Software { get; set; }
        public ClientStatusViewModel Status { get; set; }
        public Version ClientVersion { get; set; }
        public bool DriveHasEnoughFreeSpace { get; set; }
        public bool MachineWasRebootedRecently { get; set; }
    }

    public class ClientDetailsViewModel
    {
        public ClientViewModel Client { get; set; }
        public IEnumerable<FileInformationViewModel> Updates { get; set; }
    }

    public class HardwareViewModel
    {
        public string CpuName { get; set; }
        public string NumberOfCores { get; set; }
        public string NumberOfLogicalProcessors { get; set; }
        public string TotalMemory { get; set; }
    }

    public class SoftwareViewModel
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Publisher { get; set; }
    }

    public class NetworkViewModel
    {
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public List<NetworkInfoViewModel> NetworkList { get; set; }
    }

    public class NetworkInfoViewModel
    {
        public string Name { get; set; }

        /// <summary>German name of the network category (AutoMapperConfig).</summary>
        public string Category { get; set; }
    }

    public class SecurityViewModel
    {
        public IEnumerable<string> AntivirusSoftware { get; set; }
        public IEnumerable<FirewallViewModel> ThirdPartyFirewalls { get; set; }
        public bool WindowsFirewallEnabled { get; set; }
    }

    public class FirewallViewModel
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
    }

    public class FileInformationViewModel
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string Alias { get; set; }
        public string CompanyName { get; set; }
        public string Parameters { get; set; }
        public string FileVersion { get; set; }
        public long Size { get; set; }
        public DateTime TimeStamp { get; set; }
        public bool IsUploadManually { get; set; }
        public IEnumerable<string> SyratoProducts { get; set; }
    }

    public class ProtocolEntryViewModel
    {
        public string MachineName { get; set; }
        public string Action { get; set; }
        public string Arguments { get; set; }
        public int? ExitCode { get; set; }
        public string ProcessName { get; set; }
        public DateTime? TimeStamp { get; set; }
        public ClientStatusViewModel Status { get; set; }
    }

    public class ProtocolViewModel
    {
        public IEnumerable<ProtocolEntryViewModel> ProtocolEntries { get; set; }
    }
}
