using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    /// <summary>
    /// Loads every stored client with its hardware, network, security and software.
    /// </summary>
    public class ClientsQueryHandler : IQueryHandler<ClientsQuery, IEnumerable<ClientDto>>
    {
        private readonly IContextFactory _contextFactory;

        public ClientsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<ClientDto> Handle(ClientsQuery query)
        {
            using (var context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                return context.Clients
                    .Include(x => x.Network.NetworkList)
                    .Include(x => x.Security.ThirdPartyFirewalls)
                    .Include(x => x.Security.AntivirusSoftware)
                    .Include(x => x.Hardware)
                    .Include(x => x.Software)
                    .ToArray()
                    .Select(c => new ClientDto
                    {
                        MachineName = c.MachineName,
                        UserDomainName = c.UserDomainName,
                        UserName = c.UserName,
                        OsName = c.OsName,
                        OsVersion = c.OsVersion,
                        OsIs64BitSystem = c.OsIs64BitSystem ?? false,
                        LastRefresh = c.LastRefresh,
                        ConfiguredServerAddress = c.ConfiguredServerAddress,
                        NetFrameworkVersion = c.NetFrameworkVersion,
                        RegAsmPossible = c.RegAsmPossible ?? false,
                        Hardware = c.Hardware == null ? null : new HardwareDto
                        {
                            CpuName = c.Hardware.CpuName,
                            NumberOfCores = c.Hardware.NumberOfCores,
                            NumberOfLogicalProcessors = c.Hardware.NumberOfLogicalProcessors,
                            TotalMemory = c.Hardware.TotalMemory
                        },
                        Network = c.Network == null ? null : new NetworkDto
                        {
                            IpAddress = c.Network.IpAddress,
                            MacAddress = c.Network.MacAddress,
                            NetworkList = c.Network.NetworkList.Select(x => new NetworkInfoDto { Name = x.NetworkName, Category = (NetworkCategory)x.Category }).ToList()
                        },
                        Security = c.Security == null ? null : new SecurityDto
                        {
                            WindowsFirewallEnabled = c.Security.IsFirewallEnabled,
                            ThirdPartyFirewalls = c.Security.ThirdPartyFirewalls.Select(x => new FirewallDto { Name = x.FirewallName, Enabled = x.IsEnabled }).ToList(),
                            AntivirusSoftware = c.Security.AntivirusSoftware.Select(x => x.Name).ToList()
                        },
                        Software = c.Software.Select(x => new SoftwareDtoWithInstallPath
                        {
                            Name = x.Name,
                            Version = x.Version,
                            Publisher = x.Publisher,
                            InstallationDate = x.InstallationDate,
                            InstallLocation = x.InstallLocation
                        }).ToList()
                    }).ToArray();
            }
        }
    }
}
