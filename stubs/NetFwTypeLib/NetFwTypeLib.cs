// Stand-in for the Windows Firewall COM interop (Interop.NetFwTypeLib; FirewallAPI.dll exists on Windows only):
// the members ServerSvcCore.ServerMigrationFirewallRulesToggle uses, declared as COM interfaces. Without the COM
// classes (HNetCfg.FwPolicy2 / HNetCfg.FWRule), Type.GetTypeFromProgID gives null and the caller's own error path runs.
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1,
        NET_FW_ACTION_MAX = 2
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2,
        NET_FW_RULE_DIR_MAX = 3
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwPolicy2
    {
        [DispId(1)] int CurrentProfileTypes { get; }
        [DispId(7)] INetFwRules Rules { get; }
        [DispId(9)] void EnableRuleGroup(int profileTypesBitmask, [MarshalAs(UnmanagedType.BStr)] string group, bool enable);
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwRules : IEnumerable
    {
        [DispId(1)] int Count { get; }
        [DispId(2)] void Add([MarshalAs(UnmanagedType.Interface)] INetFwRule rule);
        [DispId(3)] void Remove([MarshalAs(UnmanagedType.BStr)] string name);
        [DispId(4)] INetFwRule Item([MarshalAs(UnmanagedType.BStr)] string name);
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwRule
    {
        [DispId(1)] string Name { get; set; }
        [DispId(2)] string Description { get; set; }
        [DispId(3)] string ApplicationName { get; set; }
        [DispId(4)] string serviceName { get; set; }
        [DispId(5)] int Protocol { get; set; }
        [DispId(6)] string LocalPorts { get; set; }
        [DispId(7)] string RemotePorts { get; set; }
        [DispId(8)] string LocalAddresses { get; set; }
        [DispId(9)] string RemoteAddresses { get; set; }
        [DispId(11)] NET_FW_RULE_DIRECTION_ Direction { get; set; }
        [DispId(13)] string InterfaceTypes { get; set; }
        [DispId(14)] bool Enabled { get; set; }
        [DispId(15)] string Grouping { get; set; }
        [DispId(17)] bool EdgeTraversal { get; set; }
        [DispId(18)] NET_FW_ACTION_ Action { get; set; }
    }
}
