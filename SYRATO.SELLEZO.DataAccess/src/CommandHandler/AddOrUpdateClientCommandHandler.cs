using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

/// <summary>
/// Stores the snapshot a client sends, keyed by machine name. Hardware, network and security rows
/// are replaced; software rows are shared between clients and only linked.
/// </summary>
public class AddOrUpdateClientCommandHandler : ICommandHandler<AddOrUpdateClientCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddOrUpdateClientCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddOrUpdateClientCommand command)
	{
		var dto = command.Client;
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			var client = sellezoContext.Clients
				.Include(x => x.Network.NetworkList)
				.Include(x => x.Security.ThirdPartyFirewalls)
				.Include(x => x.Security.AntivirusSoftware)
				.Include(x => x.Hardware)
				.Include(x => x.Software)
				.FirstOrDefault(x => x.MachineName == dto.MachineName) ?? sellezoContext.Clients.Add(new Client { MachineName = dto.MachineName });

			client.UserDomainName = dto.UserDomainName;
			client.UserName = dto.UserName;
			client.OsName = dto.OsName;
			client.OsVersion = dto.OsVersion;
			client.OsIs64BitSystem = dto.OsIs64BitSystem;
			client.LastRefresh = dto.LastRefresh;
			client.ConfiguredServerAddress = dto.ConfiguredServerAddress;
			client.NetFrameworkVersion = dto.NetFrameworkVersion;
			client.RegAsmPossible = dto.RegAsmPossible;

			if (client.Hardware != null)
				sellezoContext.Hardware.Remove(client.Hardware);
			client.Hardware = dto.Hardware == null ? null : new Hardware
			{
				CpuName = dto.Hardware.CpuName,
				NumberOfCores = dto.Hardware.NumberOfCores,
				NumberOfLogicalProcessors = dto.Hardware.NumberOfLogicalProcessors,
				TotalMemory = dto.Hardware.TotalMemory
			};

			if (client.Network != null)
			{
				sellezoContext.NetworkInfos.RemoveRange(client.Network.NetworkList);
				sellezoContext.Networks.Remove(client.Network);
			}
			client.Network = dto.Network == null ? null : new Network
			{
				IpAddress = dto.Network.IpAddress,
				MacAddress = dto.Network.MacAddress,
				NetworkList = dto.Network.NetworkList?.Select(x => new NetworkInfo { NetworkName = x.Name, Category = (int)x.Category }).ToList() ?? new List<NetworkInfo>()
			};

			if (client.Security != null)
			{
				sellezoContext.AntivirusSoftwares.RemoveRange(client.Security.AntivirusSoftware);
				sellezoContext.Firewalls.RemoveRange(client.Security.ThirdPartyFirewalls);
				sellezoContext.Securities.Remove(client.Security);
			}
			client.Security = dto.Security == null ? null : new Security
			{
				IsFirewallEnabled = dto.Security.WindowsFirewallEnabled,
				ThirdPartyFirewalls = dto.Security.ThirdPartyFirewalls?.Select(x => new Firewall { FirewallName = x.Name, IsEnabled = x.Enabled }).ToList() ?? new List<Firewall>(),
				AntivirusSoftware = dto.Security.AntivirusSoftware?.Select(x => new AntivirusSoftware { Name = x }).ToList() ?? new List<AntivirusSoftware>()
			};

			// A software row is reused when another client already has the same product at the
			// same place.
			client.Software.Clear();
			var softwareDtos = dto.Software ?? Enumerable.Empty<SharedContracts_.DataContracts.SoftwareDtoWithInstallPath>();
			var names = softwareDtos.Select(x => x.Name).Distinct().ToArray();
			var known = sellezoContext.Software.Where(x => names.Contains(x.Name)).ToList();
			foreach (var s in softwareDtos)
			{
				var software = known.FirstOrDefault(x => x.Name == s.Name && x.Version == s.Version && x.Publisher == s.Publisher && x.InstallLocation == s.InstallLocation);
				if (software == null)
				{
					software = new Software { Name = s.Name, Version = s.Version, Publisher = s.Publisher, InstallationDate = s.InstallationDate, InstallLocation = s.InstallLocation };
					known.Add(software);
				}
				if (!client.Software.Contains(software))
					client.Software.Add(software);
			}

			sellezoContext.SaveChanges();

			// Software rows that no client uses any more are removed.
			sellezoContext.Software.RemoveRange(sellezoContext.Software.Where(x => !x.Clients.Any()));
			sellezoContext.SaveChanges();
		}
	}
}
