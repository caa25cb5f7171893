using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using SYRATO.SELLEZO.ServiceDiscovery_;
using Xunit;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    [ServiceContract]
    public interface IDiscoveryProbe
    {
        [OperationContract]
        string Echo(string text);
    }

    public class DiscoveryProbe : IDiscoveryProbe
    {
        public string Echo(string text) => text;
    }

    /// <summary>
    /// SYRATO.SELLEZO.ServiceDiscovery Discovery lists the endpoints a discoverable WCF host offers (WS-Discovery over UDP on the loopback).
    /// </summary>
    public class DiscoveryTests
    {
        [Fact]
        public void ListsEveryDiscoverableEndpointOncePerScopeAndKeepsTheFirstResult()
        {
            // Mono's net.tcp binds each endpoint's port on its own, so the second endpoint gets another port.
            var port = SignalRHubTests.FreePort();
            var host = new ServiceHost(typeof(DiscoveryProbe), new Uri($"net.tcp://127.0.0.1:{port}/probe"));
            var single = host.AddServiceEndpoint(typeof(IDiscoveryProbe), new NetTcpBinding(SecurityMode.None), "single");
            single.Behaviors.Add(new EndpointDiscoveryBehavior { Scopes = { new Uri("http://standard/") } });
            var twoScopes = host.AddServiceEndpoint(typeof(IDiscoveryProbe), new NetTcpBinding(SecurityMode.None), $"net.tcp://127.0.0.1:{SignalRHubTests.FreePort()}/probe/two");
            twoScopes.Behaviors.Add(new EndpointDiscoveryBehavior { Scopes = { new Uri("http://standard/"), new Uri("http://filiale/") } });
            host.Description.Behaviors.Add(new ServiceDiscoveryBehavior());
            host.AddServiceEndpoint(new UdpDiscoveryEndpoint());
            ServerComponentsFixture.OnOwnThread(host.Open);
            var discovery = new Discovery();
            try
            {
                var found = discovery.GetCachedWcfServicesInfo(2).Where(x => x.EndpointAddress.Contains("/probe/")).ToList();

                Assert.Equal(3, found.Count);
                Assert.All(found, x => Assert.Equal("IDiscoveryProbe", x.ContractTypeName.Split(':').Last()));
                Assert.Equal(new[] { "http://filiale/", "http://standard/", "http://standard/" }, found.Select(x => x.Scope).OrderBy(x => x));
                Assert.Equal(2, found.Count(x => x.EndpointAddress.EndsWith("/probe/two")));
            }
            finally
            {
                ServerComponentsFixture.OnOwnThread(host.Close);
            }

            // The first successful search stays cached after the host is gone.
            Assert.Equal(3, discovery.GetCachedWcfServicesInfo(1).Count(x => x.EndpointAddress.Contains("/probe/")));
            Assert.DoesNotContain(discovery.GetWcfServicesInfo(1), x => x.EndpointAddress.Contains("/probe/"));
        }
    }
}
