using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ClientService.Tests
{
    public class ClientServiceTests : IClassFixture<ClientServiceFixture>
    {
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private readonly ClientServiceFixture _f;

        public ClientServiceTests(ClientServiceFixture fixture)
        {
            _f = fixture;
            _f.Drain();
        }

        private static void SetStatic(string name, object value) =>
            typeof(ClientSvcSignalR).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

        private static ClientStatus Status(JToken[] args) => args[0].ToObject<ClientWithStatus>().ClientStatus;

        [Fact]
        public void Inventory_SoftwareFromTheUninstallKeys_AndTheMachineData()
        {
            var keys = new Dictionary<string, object[]>
            {
                // name: DisplayName, Publisher, DisplayVersion, InstallDate, UninstallString, SystemComponent
                ["ZZ1"] = new object[] { "ZZTest Alpha", "SYRATO EDV Ing. Büro GmbH", "2.1", "20250704", "MsiExec.exe /X{11111111-1111-1111-1111-111111111111}", null },
                ["ZZ2"] = new object[] { "ZZTest Alpha", "SYRATO EDV Ing. Büro GmbH", "2.0", "01.02.2024", "MsiExec.exe /X{33333333-3333-3333-3333-333333333333}", null },
                ["ZZ3"] = new object[] { "ZZTest Komponente", "SYRATO EDV Ing. Büro GmbH", "1.0", "", "", 1 },
                ["ZZ4"] = new object[] { "ZZTest " + new string('x', 60), "Andere GmbH", "1.0", "", "", null },
                ["ZZ5"] = new object[] { null, "Andere GmbH", "1.0", "", "", null },
                ["{22222222-2222-2222-2222-222222222222}"] = new object[] { "Fiskal Cloud Connector", "DF Deutsche Fiskal GmbH", "3.2", "", "", null },
            };
            using var uninstall = Registry.CurrentUser.CreateSubKey(Uninstall);
            try
            {
                foreach (var key in keys)
                {
                    using var subKey = uninstall.CreateSubKey(key.Key);
                    var names = new[] { "DisplayName", "Publisher", "DisplayVersion", "InstallDate", "UninstallString" };
                    for (var i = 0; i < names.Length; i++)
                        if (key.Value[i] != null)
                            subKey.SetValue(names[i], key.Value[i]);
                    if (key.Value[5] != null)
                        subKey.SetValue("SystemComponent", key.Value[5], RegistryValueKind.DWord);
                }

                var client = _f.Container.GetInstance<IClientInformationBuilder>().GetClient();

                var software = client.Software.Where(x => x.Name.StartsWith("ZZTest") || x.Name.StartsWith("Fiskal")).OrderBy(x => x.Name).ToList();
                // One entry per name (the newest install), the hidden system component left out, names cut at 50.
                Assert.Equal(new[] { "Fiskal Cloud Connector {22222222-2222-2222-2222-22", "ZZTest Alpha", "ZZTest " + new string('x', 43) },
                    software.Select(x => x.Name));
                Assert.Equal("2.1", software[1].Version);
                Assert.Equal(new DateTime(2025, 7, 4), software[1].InstallationDate);
                Assert.Equal(new[] { "Fiskal Cloud Connector {22222222-2222-2222-2222-22", "ZZTest Alpha" },
                    _f.Container.GetInstance<ISoftwareBuilder>().GetSyratoSoftware().Select(x => x.Name).OrderBy(x => x));

                Assert.Equal(_f.MachineName, client.MachineName);
                Assert.Equal(Environment.UserName, client.UserName);
                Assert.Equal("net.tcp://127.0.0.1:31338/SELLEZOServer/tcp", client.ConfiguredServerAddress);
                Assert.Equal(new DriveInfo("/").AvailableFreeSpace > 1024L * 1024L * 1000L, client.DriveHasEnoughFreeSpace);
                var uptime = double.Parse(File.ReadAllText("/proc/uptime").Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
                Assert.Equal(uptime < TimeSpan.FromDays(4).TotalSeconds, client.MachineWasRebootedRecently);
                // WMI (stand-in) answers from this machine; the embedded RegAsm probes are missing.
                var memoryKb = long.Parse(System.Text.RegularExpressions.Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemTotal:\s+(\d+)").Groups[1].Value);
                Assert.Equal((memoryKb - 1) / (1000 * 1000) + " GB", client.Hardware.TotalMemory);
                Assert.Equal(Environment.ProcessorCount.ToString(), client.Hardware.NumberOfLogicalProcessors);
                Assert.NotEmpty(client.Hardware.CpuName);
                Assert.Contains(client.OsName, File.ReadAllText("/etc/os-release"));
                Assert.Equal(File.ReadAllText("/proc/sys/kernel/osrelease").Trim(), client.OsVersion);
                Assert.False(client.RegAsmPossible);
            }
            finally
            {
                foreach (var key in keys.Keys)
                    uninstall.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void Register_TheServerListsTheClientAndGetsItsInventoryStatusAndHeartbeat()
        {
            // A task of the machine under the SELLEZO admin account is reported; one with a group principal (no account) is not.
            var tasks = Microsoft.Win32.TaskScheduler.TaskService.Instance;
            tasks.RootFolder.RegisterTaskDefinition("ZZ Sicherung", tasks.NewTask(), Microsoft.Win32.TaskScheduler.TaskCreation.CreateOrUpdate, "PC\\ksrsmc", "x", Microsoft.Win32.TaskScheduler.TaskLogonType.Password);
            tasks.RootFolder.RegisterTaskDefinition("ZZ Gruppe", tasks.NewTask(), Microsoft.Win32.TaskScheduler.TaskCreation.CreateOrUpdate, null, null, Microsoft.Win32.TaskScheduler.TaskLogonType.Group);
            _f.ToClient.Invoke("sendClientInfo", _f.MachineName).Wait();
            Assert.Equal(_f.MachineName, _f.Next("toServer.SendClient")[0]["MachineName"].ToString());
            var usage = _f.Next("toServer.SendAdminUserUsageInfo")[0].ToObject<AdminUserUsageInfo>();
            tasks.RootFolder.DeleteTask("ZZ Sicherung");
            tasks.RootFolder.DeleteTask("ZZ Gruppe");
            Assert.Equal(new[] { _f.MachineName, "KSRSMC" }, new[] { usage.MachineName, usage.UserName });
            Assert.Equal(_f.MachineName, (string)_f.Next("toServer.SendInstalledSyratoSoftwares")[1]);
            Assert.Equal(ClientStatus.Online, Status(_f.Next("toServer.SendClientStatus")));

            // The server answers each heartbeat with the next one: two requests at once give one answer.
            SetStatic("HeartbeatDelay", TimeSpan.FromMilliseconds(300));
            _f.ToClient.Invoke("sendClientHeartbeat", _f.MachineName).Wait();
            _f.ToClient.Invoke("sendClientHeartbeat", _f.MachineName).Wait();
            Assert.Equal(_f.MachineName, (string)_f.Next("toServer.SendClientHeartbeat")[0]);
            Assert.Throws<TimeoutException>(() => _f.Next("toServer.SendClientHeartbeat", seconds: 2));

            _f.ToClient.Invoke("sendClientRegAsmPossible", _f.MachineName).Wait();
            Assert.False((bool)_f.Next("toServer.SendClientRegAsmPossible")[0]);
        }

        private FileInformationDto Setup(string marker, int exitCode, int sleepMilliseconds, byte[] content = null)
        {
            var bytes = File.ReadAllBytes(_f.SetupExe);
            var file = new FileInformationDto
            {
                Id = Guid.NewGuid(),
                FileName = "ZZSetup.exe",
                Parameters = $"\"{marker}\" {exitCode} {sleepMilliseconds}",
                SyratoProducts = new[] { "ZZTest Alpha" },
                Sha256Hash = SHA256.Create().ComputeHash(bytes)
            };
            _f.FileSvc.Files[file.Id] = content ?? bytes;
            return file;
        }

        [Fact]
        public void Install_RunsTheSetupThroughAScheduledTaskAndReportsItsEvents()
        {
            var marker = Path.Combine(ClientServiceFixture.Work, "installed.txt");
            _f.ToClient.Invoke("install", _f.MachineName, Setup(marker, 0, 0)).Wait();

            Assert.Equal("ZZSetup.exe", _f.Next("toServer.SendClientStatus", x => Status(x) == ClientStatus.Installing)[0]["Process"].ToString());
            var events = new List<string>();
            while (events.Count < 3)
            {
                var record = _f.Next("toServer.TaskEventRecordWritten")[0].ToObject<TaskEventRecordDto>();
                Assert.StartsWith("SYRATO_Install_ZZSetup.exe ", record.TaskName);
                events.Add(System.Xml.Linq.XDocument.Parse(record.Xml).Descendants().First(x => x.Name.LocalName == "EventID").Value);
            }
            Assert.Equal(new[] { "100", "200", "201" }, events.OrderBy(x => x));
            Assert.Equal(ClientStatus.Updated, Status(_f.Next("toServer.SendClientStatus")));
            Assert.Equal("installiert", File.ReadAllText(marker));

            // A setup that ends with an error code.
            _f.ToClient.Invoke("install", _f.MachineName, Setup(marker, 3, 0)).Wait();
            Assert.Equal(ClientStatus.UpdateFailed, Status(_f.Next("toServer.SendClientStatus", x => Status(x) != ClientStatus.Installing)));
        }

        [Fact]
        public void Install_ASetupThatArrivesDamagedIsNotRun()
        {
            var marker = Path.Combine(ClientServiceFixture.Work, "damaged.txt");
            _f.ToClient.Invoke("install", _f.MachineName, Setup(marker, 0, 0, new byte[] { 1, 2, 3 })).Wait();
            Assert.Equal(ClientStatus.InstallationFailed, Status(_f.Next("toServer.SendClientStatus", x => Status(x) != ClientStatus.Installing)));
            Assert.Throws<TimeoutException>(() => _f.Next("toServer.TaskEventRecordWritten", seconds: 2));
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void CancelTasks_StopsTheRunningInstallation()
        {
            var marker = Path.Combine(ClientServiceFixture.Work, "cancelled.txt");
            _f.ToClient.Invoke("install", _f.MachineName, Setup(marker, 0, 60000)).Wait();
            _f.Next("toServer.TaskEventRecordWritten", x => x[0]["Xml"].ToString().Contains(">200<"));

            _f.ToClient.Invoke("cancelTasks", _f.MachineName).Wait();
            Assert.Equal(ClientStatus.Cancelled, Status(_f.Next("toServer.SendClientStatus", x => Status(x) != ClientStatus.Installing)));
            Assert.Throws<TimeoutException>(() => _f.Next("toServer.SendClientStatus", x => Status(x) != ClientStatus.Installing, 3));
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void RemoteActions_StatusSessionsLogOffRestartAndServiceRestart()
        {
            var log = Path.Combine(ClientServiceFixture.Work, "actions.log");
            Environment.SetEnvironmentVariable("SELLEZO_WHO_COMMAND", ClientServiceFixture.Script("who", "echo 'anna     pts/1        2026-12-13 09:00'\necho 'bernd    tty2         2026-12-13 10:00'"));
            Environment.SetEnvironmentVariable("SELLEZO_LOGOFF_COMMAND", ClientServiceFixture.Script("logoff", $"echo logoff $@ >> '{log}'"));
            SetStatic("ShutdownCommand", ClientServiceFixture.Script("shutdown", $"echo shutdown $@ >> '{log}'"));

            _f.ToClient.Invoke("getStatus", _f.MachineName).Wait();
            Assert.Equal(ClientStatus.Online, Status(_f.Next("toClient.SendClientStatus")));

            _f.ToClient.Invoke("getUserSessions", _f.MachineName).Wait();
            var sessions = _f.Next("toClient.notifyUserSessions");
            Assert.Equal(new[] { _f.MachineName + "\\anna", _f.MachineName + "\\bernd" },
                sessions[0].ToObject<List<UserAccountWithConnectionState>>().Select(x => x.UserAccount));
            Assert.Equal(_f.MachineName, (string)sessions[1]);

            _f.ToClient.Invoke("logOffUsers", _f.MachineName).Wait();
            Assert.Equal(2, _f.Next("toClient.notifyLogOffUsers")[0].Count());

            _f.ToClient.Invoke("restart", _f.MachineName).Wait();
            _f.ToClient.Invoke("shutdown", _f.MachineName).Wait();
            // A machine the hub does not know: the server is told at once.
            _f.ToClient.Invoke("restartService", "UNBEKANNT").Wait();
            Assert.Equal("UNBEKANNT", (string)_f.Next("toClient.NotifyRestartService")[1]);
            // No Windows service control here: "cmd" is missing and the client reports failure.
            _f.ToClient.Invoke("restartService", _f.MachineName).Wait();
            Assert.False((bool)_f.Next("toClient.NotifyRestartService")[0]);

            Assert.Equal(new[] { "logoff pts/1", "logoff tty2", "shutdown /r /f /t 0", "shutdown /s /f /t 0" }, File.ReadAllLines(log));
        }

        [Fact]
        public void ChangeServerAddress_IsSavedAndTheClientRegistersAgain()
        {
            var original = StaticConfig.Configuration.AppSettings.Settings["SELLEZO_ServerAddress"].Value;
            try
            {
                _f.ToClient.Invoke("changeServerAddress", "net.tcp://127.0.0.1:31338/").Wait();
                Assert.Equal(_f.MachineName, _f.Next("toServer.SendClient")[0]["MachineName"].ToString());
                // The registration ends with the status (after the old connection's Disconnected); none of it may reach the next test.
                _f.Next("toServer.SendClientStatus", x => Status(x) == ClientStatus.Online);
                Assert.Equal("net.tcp://127.0.0.1:31338/", StaticConfig.Configuration.AppSettings.Settings["SELLEZO_ServerAddress"].Value);
            }
            finally
            {
                ServiceAddresses.SetServerAddress(original);
            }
        }

        [Fact]
        public void EndpointsDirectory_AnswersLocalProgramsWithTheServersEndpoints()
        {
            _f.Client.OpenEndpointsClientService(_f.Container.GetInstance<IEndpointsClientService>());
            var factory = ChannelFactoryBuilder.GetPipeFactory<IEndpointsClientService>(ServiceAddresses.EndpointsServicePipeUri);
            var endpoints = factory.CreateChannel().GetEndpoints();
            factory.Close();

            Assert.Equal(7, endpoints.Count);
            Assert.All(endpoints, x => Assert.Equal("127.0.0.1", new Uri(x.EndpointAddress).Host));
            Assert.All(endpoints, x => Assert.Equal("http://standard/", x.Scope));
            Assert.Contains(endpoints, x => x.ContractTypeName == "IFileSvc" && x.EndpointAddress == "net.tcp://127.0.0.1:31342/FileServer/tcp");
        }

        [Fact]
        public void WcfPath_TheServerCallsTheClientOnItsTcpEndpoint()
        {
            // As ClientHostSvc hosts it.
            var host = BaseServiceHostFactory.CreateBaseServiceHost(_f.Client, ServiceAddresses.ClientSvcTcpBase);
            host.AddSecureTcpEndpoint<IServerSvcToClientSvc>(ServiceAddresses.ClientSvcTcpUri);
            host.Open();
            try
            {
                var factory = ChannelFactoryBuilder.GetTcpFactory<IServerSvcToClientSvc>(ServiceAddresses.ClientSvcTcpUri);
                var channel = factory.CreateChannel();
                Assert.True(channel.TestConnectionToClient());
                Assert.Equal(ClientStatus.Online, channel.GetStatus());
                channel.SendClientInfo();
                Assert.Equal(_f.MachineName, _f.Next("toServer.SendClient")[0]["MachineName"].ToString());
                Assert.Equal(ClientStatus.Online, Status(_f.Next("toServer.SendClientStatus")));
                factory.Close();
            }
            finally
            {
                host.Abort();
            }
        }
    }
}
