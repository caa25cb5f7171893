/*
 * Collects the local machine's antivirus products, third-party firewalls and Windows Firewall
 * state into a SecurityDto. The two product lists come from the SecurityCenter2 WMI namespace, and
 * each becomes an empty list when its query fails. The Windows Firewall state comes from a COM
 * object whose failures are not caught there, so GetSecurity then returns null for the whole
 * result.
 */
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Common.Logging;
using NetFwTypeLib;
using System;
using System.Collections.Generic;
using System.Management;

namespace SYRATO.SELLEZO.ClientComponents_;

public class SecurityBuilder : ISecurityBuilder
{
    private readonly ILog _log = LogManager.GetLogger<SecurityBuilder>();

    public SecurityDto GetSecurity()
    {
        try
        {
            var ats = AntivirusSoftware();
            var tpf = ThirdPartyFirewalls();
            var wfe = WindowsFirewallEnabled();
            return new SecurityDto
            {
                AntivirusSoftware = ats,
                ThirdPartyFirewalls = tpf,
                WindowsFirewallEnabled = wfe
            };
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", "GetSecurity"), ex);
            return null;
        }
    }

    private bool WindowsFirewallEnabled()
    {
        const string firewallClassGuid = "{304CE942-6E39-40D8-943A-B913C40C9CD4}";
        // Creates the firewall manager COM object from its class id and reads FirewallEnabled of
        // the current profile; if the object is not an INetFwMgr, the result is false.
        return (Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(firewallClassGuid))) as INetFwMgr)?.LocalPolicy.CurrentProfile.FirewallEnabled ?? false;
    }

    /// <summary>
    /// Both WMI queries connect to this namespace on the local machine.
    /// </summary>
    private static string WmiNameSpace => @"\\localhost\root\SecurityCenter2";

    private IReadOnlyList<FirewallDto> ThirdPartyFirewalls()
    {
        try
        {
            var scope = new ManagementScope(WmiNameSpace);
            scope.Connect();

            // Select all instances of the class
            var q = new ObjectQuery("SELECT * FROM FirewallProduct");

            var searcher = new ManagementObjectSearcher(scope, q);
            ManagementObjectCollection products = searcher.Get();

            var firewallDtos = new List<FirewallDto>();
            foreach (var obj in products)
            {
                string name;
                bool enabled;

                // A missing displayName gives a null name rather than an exception.
                name = (string)obj["displayName"];
                // On OS major version 6 and later, the enabled flag is bit 0x1000 of productState,
                // so 0x41000 gives true and 0x40010 gives false.
                enabled = System.Environment.OSVersion.Version.Major < 6 ? 
                    (bool)obj["enabled"] : // XP - Windows Server 2003
                    (Convert.ToUInt32(obj["productState"]) & 0x1000) != 0; // Vista or later

                firewallDtos.Add(new FirewallDto{ Enabled = enabled, Name = name });
            }

            return firewallDtos;
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("Fehler beim Auslesen der 3rd-Party Firewalls. Diese Fehlermeldung kann auf einem Server-OS ignoriert werden, da die gewünschten Informationen hier nicht ermittelt werden können."), ex);
            return Array.Empty<FirewallDto>();
        }
    }

    /// <summary>
    /// Returns each AntivirusProduct's displayName in query order, duplicates included.
    /// </summary>
    private IReadOnlyList<string> AntivirusSoftware()
    {
        try
        {
            var scope = new ManagementScope(WmiNameSpace);
            scope.Connect();

            // Select all instances of the class
            var q = new ObjectQuery("SELECT * FROM AntivirusProduct");

            var searcher = new ManagementObjectSearcher(scope, q);
            ManagementObjectCollection products = searcher.Get();

            var ret = new List<string>();
            foreach (var obj in products)
            {
                var name = (string)obj["displayName"];
                ret.Add(name);
            }

            return ret;
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("Fehler beim Auslesen der AntivirSoftware-Informationen. Diese Fehlermeldung kann auf einem Server-OS ignoriert werden, da die gewünschten Informationen hier nicht ermittelt werden können."), ex);
            return Array.Empty<string>();
        }
        
    }
}
