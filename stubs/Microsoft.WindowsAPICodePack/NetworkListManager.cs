// Stand-in for Microsoft.WindowsAPICodePack.Net (the Windows network list manager, a COM object), written from the
// SELLEZO NetworkBuilder's calls. A "network" here is an interface that is up and has a default gateway; its
// category is Private when the gateway is a private (RFC 1918) or loopback address, otherwise Public.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Microsoft.WindowsAPICodePack.Net
{
    [Flags]
    public enum NetworkConnectivityLevels
    {
        Connected = 1,
        Disconnected = 2,
        All = 3
    }

    public enum NetworkCategory
    {
        Public,
        Private,
        Authenticated
    }

    public class Network
    {
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public NetworkCategory Category { get; internal set; }
        public bool IsConnected { get; internal set; }
    }

    public class NetworkCollection : IEnumerable<Network>
    {
        private readonly List<Network> _networks;

        internal NetworkCollection(IEnumerable<Network> networks)
        {
            _networks = networks.ToList();
        }

        public IEnumerator<Network> GetEnumerator() => _networks.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NetworkListManager
    {
        public static NetworkCollection GetNetworks(NetworkConnectivityLevels level)
        {
            var networks = NetworkInterface.GetAllNetworkInterfaces()
                .Select(x => new { Interface = x, Gateway = x.GetIPProperties().GatewayAddresses.Select(g => g.Address).FirstOrDefault() })
                .Where(x => x.Gateway != null)
                .Select(x => new Network
                {
                    Name = x.Interface.Name,
                    Description = x.Interface.Description,
                    Category = IsPrivate(x.Gateway) ? NetworkCategory.Private : NetworkCategory.Public,
                    IsConnected = x.Interface.OperationalStatus == OperationalStatus.Up
                })
                .Where(x => level.HasFlag(x.IsConnected ? NetworkConnectivityLevels.Connected : NetworkConnectivityLevels.Disconnected));
            return new NetworkCollection(networks);
        }

        private static bool IsPrivate(IPAddress address)
        {
            var b = address.GetAddressBytes();
            return IPAddress.IsLoopback(address) || b.Length == 4 && (b[0] == 10 || b[0] == 172 && b[1] >= 16 && b[1] < 32 || b[0] == 192 && b[1] == 168);
        }
    }
}
