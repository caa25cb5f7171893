using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;
using static EndToEnd.Tests.EndToEndFixture;

namespace EndToEnd.Tests
{
    /// <summary>
    /// Software distribution, remote control, protocol and the WCF path between the running ServerService and the
    /// running ClientService, driven as the web app drives the server.
    /// </summary>
    [Collection("EndToEnd")]
    public class EndToEndTests
    {
        private readonly EndToEndFixture _f;

        public EndToEndTests(EndToEndFixture f)
        {
            _f = f;
            _f.App.Drain();
        }

        private string Machine => _f.MachineName;

        private string Marker(string name) => Path.Combine(_f.State, name);

        private static string EventId(TaskEventRecordDto record) =>
            XDocument.Parse(record.Xml).Descendants().First(x => x.Name.LocalName == "EventID").Value;

        private static void WaitUntil(Func<bool> condition, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Thread.Sleep(250);
            }
        }

        [Fact]
        public void SoftwareDistribution_SignedSetupsAreStoredListedDownloadedAndInstalledOnTheClient()
        {
            var marker = Marker("installiert.txt");
            var vcs = Upload("VCS 2.90 Setup.exe", _f.SignedSetup, marker + " 0");
            var tcs = Upload("TCS 5.1 Setup.exe", _f.SignedSetup, marker + " 0");

            // The store names the product by the PCSv2 setup pattern and hands the file back as stored.
            Assert.Equal(new[] { "VCS" }, vcs.SyratoProducts);
            Assert.Contains(ServerApp(x => x.GetFiles()), x => x.Id == tcs.Id && x.SyratoProducts.Contains("TCS"));
            Assert.Equal(_f.SignedSetup, ServerApp(x =>
            {
                var copy = new MemoryStream();
                x.DownloadFile(vcs.Id).CopyTo(copy);
                return copy.ToArray();
            }));

            ServerApp(x => x.Install(Machine, vcs.Id));
            _f.App.Next($"Status {Machine} Updated VCS 2.90 Setup.exe", 90);
            ServerApp(x => x.Install(Machine, tcs.Id));
            _f.App.Next($"Status {Machine} Updated TCS 5.1 Setup.exe", 90);

            Assert.Equal(new[] { "VCS 2.90 Setup.exe", "TCS 5.1 Setup.exe" }, File.ReadAllLines(marker));
            var events = ServerApp(x => x.GetLog(Machine)).Where(x => x.TaskName.StartsWith("SYRATO_Install_VCS 2.90 Setup.exe "));
            Assert.Equal(new[] { "100", "200", "201" }, events.Select(EventId).Distinct().OrderBy(x => x));
            var protocol = ServerApp(x => x.GetProtocolEntries()).Where(x => x.MachineName == Machine).ToList();
            Assert.Contains(protocol, p => p.Action == "Install" && p.ProcessName == "TCS 5.1 Setup.exe" && p.Arguments == marker + " 0");
            Assert.Contains(protocol, p => p.ProcessName == "VCS 2.90 Setup.exe" && p.Status == ClientStatus.Updated);
        }

        [Fact]
        public void SoftwareDistribution_TheFileStoreRefusesAnUnsignedSetupAndADescriptionWithoutUpload()
        {
            Assert.ThrowsAny<FaultException>(() => Upload("VCS 2.91 Setup.exe", _f.Setup, ""));
            Assert.Contains("Integrity check failed", _f.Log("server"));

            var files = ChannelFactoryBuilder.GetTcpStreamingFactory<IFileSvc>(ServiceAddresses.FileServiceTcpUri);
            var refusal = Assert.ThrowsAny<FaultException>(() => files.CreateChannel().Execute(x =>
                x.AddOrUpdateFileInformation(new SimpleFileInformation { Id = Guid.NewGuid(), FileName = "VCS 2.92 Setup.exe" })));
            Assert.Contains("kein fehlerfreier upload", refusal.Message);
            Assert.DoesNotContain(ServerApp(x => x.GetFiles()), x => x.FileName.StartsWith("VCS 2.9") && x.FileName != "VCS 2.90 Setup.exe");
        }

        [Fact]
        public void SoftwareDistribution_AScheduledBatchWarnsLogsOffAndInstallsOneSetupAfterTheOther()
        {
            var marker = Marker("batch.txt");
            var first = Upload("JPS 3.1 Setup.exe", _f.SignedSetup, marker + " 0");
            var second = Upload("VCS Kasse 3.0 Setup.exe", _f.SignedSetup, marker + " 0");
            ServerApp(x => x.AddClientUpdatesToDatabase(Machine, DateTime.Now.AddMinutes(1), new[] { first.Id, second.Id }));
            Assert.Contains("\"UpdateCount\":2,\"RemainingCount\":2", ServerApp(x => x.GetClientUpdatesInProgress(new[] { Machine })));

            // The client's next Online report starts the batch: the log-off warning, two minutes later the first setup.
            ServerApp(x => x.RefreshClientInfo(Machine));
            WaitUntil(() => _f.OsLog.Contains("msg * /TIME:120 Für Ihren Computer stehen SYRATO Updates an."));
            Assert.Contains("updates@example.org", _f.OsLog);
            Assert.Contains("\"RemainingCount\":1", ServerApp(x => x.GetClientUpdatesInProgress(new[] { Machine })));

            // The web app is not running while the setups report their end: the batch goes on all the same.
            _f.CloseApp();
            try
            {
                WaitUntil(() => File.Exists(marker) && File.ReadAllLines(marker).Length == 2, 240);
                WaitUntil(() => ServerApp(x => x.GetClientUpdatesInProgress(new[] { Machine })) == "[]");
            }
            finally
            {
                _f.OpenApp();
            }
            Assert.Equal(new[] { "JPS 3.1 Setup.exe", "VCS Kasse 3.0 Setup.exe" }, File.ReadAllLines(marker));
            Assert.Contains("logoff pts/1", _f.OsLog);
            Assert.Equal("[]", ServerApp(x => x.GetClientUpdatesInProgress(new[] { Machine })));
            // The batch is done: starting it again finds nothing left to install.
            ServerApp(x => x.InstallMultiple(Machine, false));
        }

        [Fact]
        public void SoftwareDistribution_CancelTaskStopsTheRunningSetup()
        {
            var marker = Marker("abgebrochen.txt");
            var setup = Upload("TCS 6.0 Setup.exe", _f.SignedSetup, marker + " 60000");
            ServerApp(x => x.Install(Machine, setup.Id));
            _f.App.Next($"Status {Machine} Installing TCS 6.0 Setup.exe");
            _f.App.Next("TaskEvent " + Machine);
            _f.App.Next("TaskEvent " + Machine);

            ServerApp(x => x.CancelTask(Machine));
            _f.App.Next($"Status {Machine} Cancelled", 60);
            Assert.False(File.Exists(marker));
            Assert.Contains(ServerApp(x => x.GetProtocolEntries()), p => p.MachineName == Machine && p.Action == "CancelTask");
        }

        [Fact]
        public void RemoteControl_SessionsLogOffRestartShutdownServiceVncMessagesAndShutdownNotice()
        {
            var sessions = $"Sessions {Machine} {Machine}\\anna,{Machine}\\bernd";
            ServerApp(x => x.GetUserSessionsOfMachine(Machine));
            Assert.Equal(sessions, _f.App.Next("Sessions "));
            ServerApp(x => x.LogOffUsers(Machine));
            Assert.Equal(sessions, _f.App.Next("Sessions "));
            Assert.True(ServerApp(x => x.RestartService(Machine)));
            Assert.Equal($"RestartResult {Machine} True", _f.App.Next("RestartResult "));
            ServerApp(x => x.Restart(Machine));
            ServerApp(x => x.Shutdown(Machine));
            ServerApp(x => x.StartVncServer(Machine));

            // Messages both ways and the shutdown notice travel over the server's hubs (no pipe operation names them).
            _f.Hub("ServerSvcToClientSvcHub", "BroadcastMessageToClient", "Admin", "Bitte speichern");
            _f.Hub("ClientSvcToServerSvcHub", "BroadcastMessageToServer", Machine + "\\anna", "Erledigt");
            Assert.Equal($"Message {Machine}\\anna: Erledigt", _f.App.Next("Message "));
            _f.Hub("ServerSvcToClientSvcHub", "BroadcastServerShutdown");

            foreach (var call in new[] { "logoff pts/1", "logoff tty2", "shutdown.exe /r /f /t 0", "shutdown.exe /s /f /t 0", "cmd /C net stop SYRATO SELLEZO Client", "msg * Admin: Bitte speichern" })
                WaitUntil(() => _f.OsLog.Contains(call));
            // No VNC server in the client's folder: the client reports it through its own error path.
            WaitUntil(() => _f.Log("client").Contains("winvnc.exe -run konnte nicht ausgeführt werden") && _f.Log("client").Contains("Der SELLEZO Server wird heruntergefahren."));
            var actions = ServerApp(x => x.GetProtocolEntries()).Where(p => p.MachineName == Machine).Select(p => p.Action).ToList();
            Assert.Subset(actions.ToHashSet(), new[] { "Restart", "Shutdown", "StartVncServer", "RestartService" }.ToHashSet());
        }

        [Fact]
        public void RemoteControl_ChangeServerAddress_TheClientSavesItAndRegistersThere()
        {
            var config = Path.Combine(_f.ClientDir, "SYRATO.config");
            string Address() => XDocument.Load(config).Descendants("add").Single(x => (string)x.Attribute("key") == "SELLEZO_ServerAddress").Attribute("value").Value;
            int Connections() => _f.Log("client").Split('\n').Count(x => x.Contains("Verbindungsaufbau zum SignalR-Server abgeschlossen."));
            void Change(string address)
            {
                var connections = Connections();
                _f.Hub("ServerSvcToClientSvcHub", "ChangeServerAddress", address);
                WaitUntil(() => Connections() > connections, 90);
                WaitUntil(() => ServerApp(x => x.TestConnectionToClient(Machine)));
                Assert.Equal(address, Address());
            }

            var original = Address();
            try
            {
                // The client takes the host for SignalR and the file service, and the path of its server contract.
                Change("net.tcp://127.0.0.1:31338/");
            }
            finally
            {
                Change(original);
            }
        }

        [Fact]
        public void RemoteControl_AnUnknownMachineIsNeitherCalledNorLogged()
        {
            var calls = _f.OsLog;
            Assert.False(ServerApp(x => x.RestartService("UNBEKANNT")));
            Assert.False(ServerApp(x => x.TestConnectionToClient("UNBEKANNT")));
            ServerApp(x => x.Shutdown("UNBEKANNT"));
            ServerApp(x => x.CancelTask("UNBEKANNT"));
            Assert.Null(ServerApp(x => x.GetLog("UNBEKANNT")));

            Thread.Sleep(2000);
            Assert.Equal(calls, _f.OsLog);
            Assert.DoesNotContain(ServerApp(x => x.GetProtocolEntries()), p => p.MachineName == "UNBEKANNT");
        }

        [Fact]
        public void Protocol_ListsTheActionsAndIsCleared()
        {
            ServerApp(x => x.Restart(Machine));
            Assert.Contains(ServerApp(x => x.GetProtocolEntries()), p => p.MachineName == Machine && p.Action == "Restart");

            ServerApp(x => x.ClearProtocol());
            Assert.DoesNotContain(ServerApp(x => x.GetProtocolEntries()), p => p.Action == "Restart");
        }

        [Fact]
        public void WcfPath_WithoutSignalRTheServerCallsTheClientOnItsTcpEndpoint()
        {
            _f.StopClient();
            _f.StartClient(false);
            try
            {
                Assert.Contains("die Verbindung wird über WCF aufgebaut", _f.Log("client"));
                // Over WCF the answers come back at once.
                Assert.Equal(new[] { Machine + "\\anna", Machine + "\\bernd" }, ServerApp(x => x.GetUserSessionsOfMachine(Machine)).Select(x => x.UserAccount));
                var restarts = _f.OsLog.Split('\n').Count(x => x == "shutdown.exe /r /f /t 0");
                ServerApp(x => x.Restart(Machine));
                WaitUntil(() => _f.OsLog.Split('\n').Count(x => x == "shutdown.exe /r /f /t 0") == restarts + 1);

                var marker = Marker("wcf.txt");
                var setup = Upload("JPS 3.2 Setup.exe", _f.SignedSetup, marker + " 0");
                ServerApp(x => x.Install(Machine, setup.Id));
                WaitUntil(() => ServerApp(x => x.GetLog(Machine)).Any(r => r.TaskName.StartsWith("SYRATO_Install_JPS 3.2 Setup.exe ") && EventId(r) == "201"));
                Assert.Equal(new[] { "JPS 3.2 Setup.exe" }, File.ReadAllLines(marker));
            }
            finally
            {
                _f.StopClient();
                _f.StartClient(true);
            }
        }
    }
}
