/*
 * Describes the machine's network state: the IPv4 and MAC address of an interface that is up and
 * has a gateway, plus the name and category of every connected network in the Windows network
 * list. GetNetwork combines both parts. Any failure, including finding no suitable address, is
 * logged and returns null instead of a NetworkDto.
 */
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Common.Logging;
using Microsoft.WindowsAPICodePack.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using NetworkCategory = SYRATO.SELLEZO.SharedContracts_.DataContracts.NetworkCategory;

namespace SYRATO.SELLEZO.ClientComponents_;

public class NetworkBuilder : INetworkBuilder
{
    private readonly ILog _log = LogManager.GetLogger<NetworkBuilder>();

    public NetworkDto GetNetwork()
    {
        try
        {
            var (ipAddress, macAddress) = GetIpAddressWithMacAddress();

            var networkInfoDtos = NetworkList();

            return new NetworkDto
            {
                IpAddress = ipAddress,
                MacAddress = macAddress,
                NetworkList = networkInfoDtos.ToList(),
            };
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", "GetNetwork"), ex);
            return null;
        }
    }


    internal (string, string) GetIpAddressWithMacAddress()
    {
        // Builds one entry per IPv4, non-loopback unicast address on each interface that is up and
        // has at least one gateway. An interface with two such addresses contributes two entries
        // with the same MAC.
        var currentIpProperty = (from x in NetworkInterface.GetAllNetworkInterfaces()
            where x.OperationalStatus == OperationalStatus.Up
            let y = new { NetworkInterface = x, IpProperties = x.GetIPProperties() }
            where y.IpProperties.GatewayAddresses.Any()

            from z in y.IpProperties.UnicastAddresses
            let a = new { NetworkInterface = y.NetworkInterface, UniCastAddress = z }
            where a.UniCastAddress.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork 
                  && !IPAddress.IsLoopback(a.UniCastAddress.Address)
        
            select new { MacAddress = FormatMacAddress(a.NetworkInterface.GetPhysicalAddress().GetAddressBytes()), Address = a.UniCastAddress.Address })
            .ToArray();
        // Having no match throws, which GetNetwork turns into a null result.
        if (!currentIpProperty.Any())
        {
            throw new Exception("Die Netzwerkinformationen konnten nicht ermittelt werden.");
        }
        // The value is null when there are several matches, so with more than one
        // candidate the first is used and a warning is logged.
        var singleOrDefault = currentIpProperty.Length == 1 ? currentIpProperty[0] : null;
        if (singleOrDefault is null)
        {
            _log.Warn(m => m("Die Netzwerkinformationen konnten nicht eindeutig ermittelt werden.\n " +
                             "Es sind mehrere Gatewayadressen ermittelt worden.\n " +
                             "Die im Netzwerk verwendete IpAdresse kann in der SYRATO.Config konfiguriert werden."));
            // The first entry follows the order in which GetAllNetworkInterfaces returned the
            // interfaces.
            return (currentIpProperty.First().Address.ToString(), currentIpProperty.First().MacAddress);
        }
        return (singleOrDefault.Address.ToString(), singleOrDefault.MacAddress);
    }

    /// <summary>
    /// Six bytes become upper-case hex pairs joined by hyphens, so {0x00,0x1A,0x2B,0x3C,0x4D,0x5E}
    /// gives 00-1A-2B-3C-4D-5E. Null or any other length gives "not valid".
    /// </summary>
    private string FormatMacAddress(byte[] addressBytes)
    {
        if (addressBytes == null || addressBytes.Length != 6)
        {
            return "not valid";
        }
        return string.Join("-", addressBytes.Select(b => b.ToString("X2")));
    }

    private IEnumerable<NetworkInfoDto> NetworkList()
    {
        // Only networks at the Connected level are listed, and the collection is copied to an
        // array before mapping.
        return NetworkListManager.GetNetworks(NetworkConnectivityLevels.Connected)
            .ToArray()
            .Select(network => new NetworkInfoDto
            {
                Name = network.Name,
                Category = ToCategory(network.Category)
            }).ToList();
    }

    /// <summary>
    /// Maps the Windows API Code Pack category onto the shared contract enum; any value other than
    /// the three named ones becomes NotDefined.
    /// </summary>
    private static NetworkCategory ToCategory(Microsoft.WindowsAPICodePack.Net.NetworkCategory networkCategory)
    {
        // ReSharper disable once RedundantNameQualifier
        return networkCategory switch
        {
            Microsoft.WindowsAPICodePack.Net.NetworkCategory.Public => NetworkCategory.Public,
            Microsoft.WindowsAPICodePack.Net.NetworkCategory.Private => NetworkCategory.Private,
            Microsoft.WindowsAPICodePack.Net.NetworkCategory.Authenticated => NetworkCategory.Authenticated,
            _ => NetworkCategory.NotDefined
        };
    }
}
