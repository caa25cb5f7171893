using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.Extensions;
using SYRATO.SELLEZO.SharedContracts_.Extensions;
using Xunit;

namespace SYRATO.SELLEZO.Contracts.Tests
{
    public class ContractsTests
    {
        private static readonly Assembly OperationContracts = typeof(IServerSvc).Assembly;
        private static readonly Assembly SharedContracts = typeof(ClientDto).Assembly;
        private static readonly Assembly LicensingContracts = typeof(LicensePackageDto).Assembly;
        private static readonly Assembly CommandsAndQueries = typeof(UsersQuery).Assembly;
        private static readonly Assembly DataAccess = typeof(ModuleInit).Assembly;

        [Fact]
        public void EveryServiceContractGivesAWcfContractDescription()
        {
            var contracts = OperationContracts.GetTypes()
                .Where(t => t.IsInterface && t.GetCustomAttribute<ServiceContractAttribute>() != null)
                .ToList();

            // GetContract throws on duplicate operation names across the inherited contracts,
            // on a Stream mixed with other parameters and on other contract faults a host would hit.
            foreach (var contract in contracts)
                Assert.NotEmpty(ContractDescription.GetContract(contract).Operations);

            var serverSvc = ContractDescription.GetContract(typeof(IServerSvc)).Operations.Select(o => o.Name).ToList();
            Assert.Contains("Connect", serverSvc);
            Assert.Contains("GetRolePermissions", serverSvc);
            Assert.Contains("RefreshUseOldLicenseMethodBool", serverSvc);
            Assert.Contains("BroadcastServerShutdown", serverSvc);
            Assert.Equal(serverSvc.Count, serverSvc.Distinct().Count());
        }

        [Fact]
        public void EveryDataContractSerializesWithTheDataContractSerializer()
        {
            var types = SharedContracts.GetTypes().Concat(LicensingContracts.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetCustomAttribute<DataContractAttribute>() != null)
                .ToList();

            foreach (var type in types)
            {
                var instance = FormatterServices.GetUninitializedObject(type);
                var serializer = new DataContractSerializer(type);
                using var stream = new MemoryStream();
                serializer.WriteObject(stream, instance);
                stream.Position = 0;
                Assert.IsType(type, serializer.ReadObject(stream));
            }

            var osaSellezo = RoundTrip(new OsaSellezoDto(new Guid("0b4d6a0e-4c1f-4b1a-9d61-3f1f0f6f2a11"), "S-4711"));
            Assert.Equal(new Guid("0b4d6a0e-4c1f-4b1a-9d61-3f1f0f6f2a11"), osaSellezo.OsaId);
            Assert.Equal("S-4711", osaSellezo.SellezoId);

            // The client sends what its builders return (read-only lists, arrays) through SendClient.
            var client = RoundTrip(new ClientDto
            {
                MachineName = "WS-07",
                Security = new SecurityDto { AntivirusSoftware = new[] { "Defender" }.ToList().AsReadOnly(), ThirdPartyFirewalls = new[] { new FirewallDto { Name = "FW", Enabled = true } } },
                Network = new NetworkDto { NetworkList = new System.Collections.Generic.List<NetworkInfoDto> { new NetworkInfoDto { Name = "LAN", Category = NetworkCategory.Authenticated } } },
                Software = new System.Collections.Generic.List<SoftwareDtoWithInstallPath> { new SoftwareDtoWithInstallPath { Name = "SYRATO VCS", InstallLocation = @"C:\VCS" } }
            });
            Assert.Equal("Defender", client.Security.AntivirusSoftware.Single());
            Assert.Equal("FW", client.Security.ThirdPartyFirewalls.Single().Name);
            Assert.Equal(NetworkCategory.Domain, client.Network.NetworkList.Single().Category);
            Assert.Equal(@"C:\VCS", client.Software.Single().InstallLocation);
            Assert.Equal(new[] { "SELLEZO Client" }, RoundTrip(new FileInformationDto { SyratoProducts = new[] { "SELLEZO Client" } }).SyratoProducts);
        }

        [Fact]
        public void EverySellezoMessageHasADataAccessHandler()
        {
            var handlerInterfaces = DataAccess.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract)
                .SelectMany(t => t.GetInterfaces())
                .Where(i => i.IsGenericType)
                .ToList();

            var messages = CommandsAndQueries.GetTypes()
                .Where(t => t.IsClass && t.Namespace != null && t.Namespace.StartsWith("SYRATO.SELLEZO.CommandsAndQueries_.Sellezo"))
                .ToList();
            Assert.NotEmpty(messages);

            foreach (var message in messages)
            {
                var query = message.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQuery<>));
                var withResult = message.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICommandWithReturnValue<>));
                var handler = query != null
                    ? typeof(IQueryHandler<,>).MakeGenericType(message, query.GetGenericArguments()[0])
                    : withResult != null
                        ? typeof(ICommandWithReturnValueHandler<,>).MakeGenericType(message, withResult.GetGenericArguments()[0])
                        : typeof(ICommandHandler<>).MakeGenericType(message);

                Assert.True(handlerInterfaces.Contains(handler), $"Kein Handler für {message.Name}");
            }
        }

        [Fact]
        public void SoftwareAndLicenseCacheEntriesAreEqualByTheirKeys()
        {
            var date = new DateTime(2026, 3, 1);
            var current = new[]
            {
                new SoftwareDtoWithInstallPath { Name = "SYRATO VCS", Version = "9.1", Publisher = "SYRATO", InstallationDate = date, InstallLocation = @"C:\VCS" },
                new SoftwareDtoWithInstallPath { Name = "SYRATO TCS", Version = "4.0", Publisher = "SYRATO" }
            };
            var wow64 = new[]
            {
                new SoftwareDtoWithInstallPath { Name = "SYRATO VCS", Version = "9.1", Publisher = "SYRATO", InstallationDate = date, InstallLocation = @"C:\VCS" },
                new SoftwareDtoWithInstallPath { Name = "SYRATO VCS", Version = "9.1", Publisher = "SYRATO", InstallationDate = date, InstallLocation = @"D:\VCS" }
            };

            var software = current.Union(wow64).ToList();

            Assert.Equal(3, software.Count);
            Assert.Equal(2, software.Count(x => x.Name == "SYRATO VCS"));

            var userId = Guid.NewGuid();
            var licenseCache = new System.Collections.Generic.HashSet<LicenseCache>(new LicenseCacheEqualityComparer())
            {
                new LicenseCache { UserId = userId, LicenseId = 9000, Username = "Meier", IpAddress = "10.0.0.1" },
                new LicenseCache { UserId = userId, LicenseId = 9000, Username = "MEIER", IpAddress = "10.0.0.2" },
                new LicenseCache { UserId = userId, LicenseId = 156000, Username = "Meier" }
            };
            Assert.Equal(2, licenseCache.Count);
        }

        [Fact]
        public void VersionsAndTextsCompareAsTheCallersExpect()
        {
            // SYRATO.SELLEZO.ServerService compares the installed "1.2" with a full four-part version.
            Assert.False(new Version(1, 2, 0, 0) > new Version("1.2").ToVersionWithoutUndefined());
            Assert.True(new Version(1, 2, 0, 1) > new Version("1.2").ToVersionWithoutUndefined());

            var file = new FileInformationDto { FileMajorPart = 3, FileMinorPart = 12, FileBuildPart = 0, FilePrivatePart = 7 };
            Assert.Equal(new Version(3, 12, 0, 7), file.FileVersionComputed);

            Assert.True(@"DOMAIN\ksrsmc-admin".Contains("KSRSMC", StringComparison.CurrentCultureIgnoreCase));
            Assert.False(((string)null).Contains("KSRSMC", StringComparison.CurrentCultureIgnoreCase));

            Assert.Equal("db1", new SqlDatabaseInformationDto { Hostname = "db1", Instance = " " }.HostAndInstance);
            Assert.Equal("db1/SYRATO", new SqlBackupInformationDto { Hostname = "db1", Instance = "SYRATO" }.HostAndInstance);
        }

        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }
    }
}
