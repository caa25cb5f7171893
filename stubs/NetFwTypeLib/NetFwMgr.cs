// Stand-in (part of Interop.NetFwTypeLib, see NetFwTypeLib.cs): the Windows Firewall manager interfaces the SELLEZO
// ClientService's SecurityBuilder reads (HNetCfg.FwMgr, LocalPolicy.CurrentProfile.FirewallEnabled). Without the
// COM class on this machine, the COM stand-in (stubs/ole32) creates an object that lacks INetFwMgr: the caller's cast fails.
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwMgr
    {
        [DispId(1)] INetFwPolicy LocalPolicy { get; }
    }

    [ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwPolicy
    {
        [DispId(1)] INetFwProfile CurrentProfile { get; }
    }

    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwProfile
    {
        [DispId(3)] bool FirewallEnabled { get; set; }
    }
}
