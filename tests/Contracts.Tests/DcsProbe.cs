using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;
namespace SYRATO.SELLEZO.Contracts.Tests
{
    public class DcsProbe
    {
        [Fact]
        public void Probe()
        {
            var s = new System.Runtime.Serialization.DataContractSerializer(typeof(ClientDto));
            var c = new ClientDto { MachineName = "PC1", Security = new SecurityDto { AntivirusSoftware = new List<string> { "A" }, ThirdPartyFirewalls = new List<FirewallDto> { new FirewallDto { Name = "F", Enabled = true } } },
                Software = new List<SoftwareDtoWithInstallPath> { new SoftwareDtoWithInstallPath { Name = "X" } }, Network = new NetworkDto { NetworkList = new List<NetworkInfoDto> { new NetworkInfoDto { Category = NetworkCategory.Authenticated } } } };
            var ms = new System.IO.MemoryStream(); s.WriteObject(ms, c); ms.Position = 0;
            var r = (ClientDto)s.ReadObject(ms);
            Assert.Equal("F", r.Security.ThirdPartyFirewalls[0].Name);
            Assert.Equal(NetworkCategory.Domain, r.Network.NetworkList[0].Category);
            var f = new FileInformationDto { SyratoProducts = new List<string> { "SELLEZO Client" } };
            var s2 = new System.Runtime.Serialization.DataContractSerializer(typeof(FileInformationDto));
            ms = new System.IO.MemoryStream(); s2.WriteObject(ms, f); ms.Position = 0;
            Assert.Contains("SELLEZO Client", ((FileInformationDto)s2.ReadObject(ms)).SyratoProducts);
        }
    }
}
