using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Microsoft.AspNet.SignalR.Client;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace EndToEnd.Tests
{
    /// <summary>
    /// The web app's callback endpoint (IServerSvcToServerApp on the ServerApp pipe): records, as text, what the
    /// ServerService reports about its clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServerAppCallback : IServerSvcToServerApp
    {
        private readonly List<string> _received = new List<string>();

        private void Add(string text)
        {
            lock (_received) _received.Add(text);
        }

        public void TaskEventRecordWritten(string machineName) => Add("TaskEvent " + machineName);
        public void SendClientStatus(ClientWithStatus c) => Add($"Status {c.MachineName} {c.ClientStatus} {c.Process}".Trim());
        public void ClientDataUpdated(string machineName) => Add("ClientDataUpdated " + machineName);
        public void SendUserSessions(IEnumerable<UserAccountWithConnectionState> sessions, string machineName) =>
            Add($"Sessions {machineName} " + string.Join(",", sessions.Select(x => x.UserAccount)));
        public void SendServiceRestartResult(bool result, string machineName) => Add($"RestartResult {machineName} {result}");
        public void SendClient(ClientExtendedDto client) => Add("Client " + client.Client?.MachineName);
        public void SendClientRegAsmPossible(bool possible, string machineName) => Add("RegAsmPossible " + machineName);
        public void SendClientHeartbeat(string machineName) => Add("Heartbeat " + machineName);
        public void SendClientSoftware(IEnumerable<SoftwareDto> software, string machineName) => Add("Software " + machineName);
        public void SendAdminUserUsageInfo(AdminUserUsageInfo info) => Add("AdminUserUsage " + info.MachineName);
        public void BroadcastMessageToServer(string user, string message) => Add($"Message {user}: {message}");

        /// <summary>The first report that starts with the text, taken out; none within the time throws.</summary>
        public string Next(string start, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            do
            {
                lock (_received)
                {
                    var text = _received.FirstOrDefault(x => x.StartsWith(start));
                    if (text != null)
                    {
                        _received.Remove(text);
                        return text;
                    }
                }
                Thread.Sleep(100);
            } while (DateTime.Now < end);
            throw new TimeoutException(start + " kam nicht an");
        }

        public void Drain()
        {
            lock (_received) _received.Clear();
        }
    }

    /// <summary>
    /// Starts, the way the README does, the ServerService (scripts/start-server.sh) and then the ClientService
    /// (scripts/start-client.sh) on this machine. The client's operating-system calls (shutdown.exe, msg, cmd, the
    /// session list and log-off) end at small scripts that write into os.log. The installation is registered and has
    /// its e-mail addresses, as the web app's set-up leaves it.
    /// </summary>
    public sealed class EndToEndFixture : IDisposable
    {
        public readonly string MachineName = Dns.GetHostName();
        public readonly ServerAppCallback App = new ServerAppCallback();
        public readonly string Root;
        public readonly string ClientDir;
        public readonly string State = Path.Combine(Path.GetTempPath(), "sellezo-e2e-" + Guid.NewGuid().ToString("N"));
        public readonly byte[] Setup;
        public readonly byte[] SignedSetup;
        private readonly string _configuration;
        private readonly Process _server;
        private ServiceHost _appHost;
        private Process _client;
        private readonly Dictionary<string, IHubProxy> _hubs = new Dictionary<string, IHubProxy>();

        public EndToEndFixture()
        {
            var binDir = AppDomain.CurrentDomain.BaseDirectory;
            _configuration = Path.GetFileName(binDir.TrimEnd('/'));
            Root = binDir;
            while (!File.Exists(Path.Combine(Root, "scripts", "start-server.sh")))
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            Directory.CreateDirectory(Path.Combine(State, "os"));
            var log = Path.Combine(State, "os.log");
            foreach (var command in new[] { "shutdown.exe", "msg", "cmd", "logoff" })
                Script(Path.Combine(State, "os", command), $"echo {command} \"$@\" >> '{log}'");
            Script(Path.Combine(State, "os", "who"), "echo 'anna     pts/1        2026-12-13 09:00'\necho 'bernd    tty2         2026-12-13 10:00'");
            (Setup, SignedSetup) = MakeSetups();
            ClientDir = Copy("SYRATO.SELLEZO.ClientService", "SYRATO SELLEZO");

            // Each program runs from a copy of its output folder: under Mono their file stores (CommonDocuments is empty)
            // and the client's SYRATO.config lie in the working folder, which other servers started from it would share.
            _server = Start("start-server.sh", "SERVER_DIR", Copy("SYRATO.SELLEZO.ServerService", "SYRATO SELLEZO Server FileStore"), new Dictionary<string, string>
            {
                ["SELLEZO_STATE"] = State,
                ["XDG_DATA_HOME"] = Path.Combine(State, "server")
            });
            var until = DateTime.Now.AddMinutes(3);
            while (Count(Log("server"), "erfolgreich geöffnet") < 6 || Count(Log("server"), "RegisterServerSvc") < 1)
            {
                if (_server.HasExited || DateTime.Now > until)
                    throw new InvalidOperationException("ServerService did not start:\n" + Log("server"));
                Thread.Sleep(500);
            }

            // HTTPS callers (the hub calls) accept exactly the certificate start-server.sh made for the server's ports.
            var certificate = File.ReadAllBytes(Path.Combine(State, "tls", "cert.cer"));
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => c.GetRawCertData().SequenceEqual(certificate);
            OpenApp();
            ServerApp(x => x.SaveOsaRegistration(new OsaRegistration { Osa = Guid.NewGuid(), Name = "Autohaus Muster", Street = "Hauptstr. 1", Postal = "12345", City = "Musterstadt" }));
            ServerApp(x => x.SaveEmailAddresses("info@example.org", "technik@example.org", "updates@example.org"));
            StartClient(true);
        }

        public string OsLog => File.Exists(Path.Combine(State, "os.log")) ? File.ReadAllText(Path.Combine(State, "os.log")) : string.Empty;

        /// <summary>The Loupe session logs (Gibraltar stand-in) of "server" or "client".</summary>
        public string Log(string program)
        {
            try
            {
                return string.Join("\n", Directory.GetFiles(Path.Combine(State, program), "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        public static TResult ServerApp<TResult>(Func<IServerAppToServerSvc, TResult> call) =>
            ChannelFactoryBuilder.GetPipeFactory<IServerAppToServerSvc>(ServiceAddresses.ServerSvcPipeUri).CreateChannel().Execute(call);

        public static void ServerApp(Action<IServerAppToServerSvc> call) =>
            ChannelFactoryBuilder.GetPipeFactory<IServerAppToServerSvc>(ServiceAddresses.ServerSvcPipeUri).CreateChannel().Execute(call);

        /// <summary>Uploads a file into the server's file store and describes it, as the web app's upload page does.</summary>
        public static FileInformationDto Upload(string fileName, byte[] content, string parameters)
        {
            var files = ChannelFactoryBuilder.GetTcpStreamingFactory<IFileSvc>(ServiceAddresses.FileServiceTcpUri);
            var id = files.CreateChannel().Execute(x => x.Upload(new MemoryStream(content)));
            return files.CreateChannel().Execute(x => x.AddOrUpdateFileInformation(new SimpleFileInformation
                { Id = id, FileName = fileName, Alias = fileName, Parameters = parameters, IsUploadManually = true }));
        }

        /// <summary>Calls a hub method of the server's SignalR host, on a connection made as the server's own (ServerSvcSignalR).</summary>
        public void Hub(string hub, string method, params object[] args)
        {
            lock (_hubs)
            {
                if (_hubs.Count == 0)
                {
                    var connection = new HubConnection(ServiceAddresses.SignalRServerUri.ToString()) { TransportConnectTimeout = TimeSpan.FromMinutes(2) };
                    _hubs["ServerSvcToClientSvcHub"] = connection.CreateHubProxy("ServerSvcToClientSvcHub");
                    _hubs["ClientSvcToServerSvcHub"] = connection.CreateHubProxy("ClientSvcToServerSvcHub");
                    connection.Start().Wait();
                }
                _hubs[hub].Invoke(method, args).Wait();
            }
        }

        /// <summary>
        /// Starts the ClientService. Over SignalR it trusts the server's HTTPS certificate; without (signalR false) it
        /// can't connect there and takes the WCF path.
        /// </summary>
        public void StartClient(bool signalR)
        {
            App.Drain();
            _client = Start("start-client.sh", "CLIENT_DIR", ClientDir, new Dictionary<string, string>
            {
                ["SELLEZO_STATE"] = State,
                ["SELLEZO_SERVER_CERT"] = Path.Combine(State, "tls", signalR ? "cert.pem" : "keines.pem"),
                ["SELLEZO_CLIENT_STATE"] = Path.Combine(State, signalR ? "client-state" : "client-state-wcf"),
                ["XDG_DATA_HOME"] = Path.Combine(State, "client"),
                ["PATH"] = Path.Combine(State, "os") + ":" + Environment.GetEnvironmentVariable("PATH"),
                ["SELLEZO_WHO_COMMAND"] = Path.Combine(State, "os", "who"),
                ["SELLEZO_LOGOFF_COMMAND"] = Path.Combine(State, "os", "logoff")
            });
            var until = DateTime.Now.AddMinutes(2);
            while (!Reachable())
            {
                if (_client.HasExited || DateTime.Now > until)
                    throw new InvalidOperationException("ClientService did not register:\n" + Log("client"));
                Thread.Sleep(1000);
            }
            if (signalR)
                App.Next($"Status {MachineName} Online");
        }

        /// <summary>Ends the ClientService and waits until the server no longer reaches it.</summary>
        public void StopClient()
        {
            Kill(_client);
            var until = DateTime.Now.AddMinutes(2);
            while (Reachable() && DateTime.Now < until)
                Thread.Sleep(1000);
        }

        /// <summary>
        /// Whether the server reaches the client: over SignalR while the hub holds its connection, over WCF through its
        /// TCP endpoint (an endpoint that refuses comes back under Mono as a fault, where .NET would answer false).
        /// </summary>
        private bool Reachable()
        {
            try
            {
                return ServerApp(x => x.TestConnectionToClient(MachineName));
            }
            catch (FaultException)
            {
                return false;
            }
        }

        private Process Start(string script, string folderVariable, string folder, Dictionary<string, string> environment)
        {
            var start = new ProcessStartInfo("setsid", "bash scripts/" + script)
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables[folderVariable] = folder;
            foreach (var variable in environment)
                start.EnvironmentVariables[variable.Key] = variable.Value;
            var process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>Ends the process and everything it started (script(1) puts the program in a session of its own).</summary>
        private static void Kill(Process process)
        {
            var parents = Run("ps", "-e -o pid= -o ppid=").Split('\n').Select(x => x.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(x => x.Length == 2).Select(x => (Pid: int.Parse(x[0]), Parent: int.Parse(x[1]))).ToList();
            var tree = new List<int> { process.Id };
            for (var i = 0; i < tree.Count; i++)
                tree.AddRange(parents.Where(x => x.Parent == tree[i]).Select(x => x.Pid));
            Process.Start("kill", "-TERM " + string.Join(" ", tree))?.WaitForExit();
            process.WaitForExit(10000);
        }

        private string Copy(string project, string storeFolder)
        {
            var copy = Path.Combine(State, project);
            Run("cp", $"-r \"{Path.Combine(Root, project, "bin", _configuration)}\" \"{copy}\"");
            if (Directory.Exists(Path.Combine(copy, storeFolder)))
                Directory.Delete(Path.Combine(copy, storeFolder), true);
            return copy;
        }

        private static int Count(string text, string part) => text.Split('\n').Count(x => x.Contains(part));

        private static string Run(string file, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException(file + " " + arguments + ": " + process.StandardError.ReadToEnd());
            return output;
        }

        private static void Script(string path, string body)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Run("chmod", "+x \"" + path + "\"");
        }

        /// <summary>
        /// A setup program (sleeps argument 2 ms, then appends its own file name to the file of argument 1), unsigned
        /// and signed with Mono's signcode (Authenticode) by a certificate made here for the tests.
        /// </summary>
        private (byte[] Unsigned, byte[] Signed) MakeSetups()
        {
            var exe = Path.Combine(State, "Setup.exe");
            var result = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe },
                "class Setup { static int Main(string[] a) { System.Threading.Thread.Sleep(int.Parse(a[1])); " +
                "System.IO.File.AppendAllText(a[0], System.AppDomain.CurrentDomain.FriendlyName + \"\\n\"); return 0; } }");
            if (result.Errors.HasErrors)
                throw new InvalidOperationException(string.Join("\n", result.Errors.Cast<CompilerError>()));
            var unsigned = File.ReadAllBytes(exe);
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 2 -keyout {State}/sign.key -out {State}/sign.pem -subj \"/CN=SELLEZO Testsetups (selbst erstellt)\"");
            Run("openssl", $"rsa -in {State}/sign.key -outform PVK -pvk-none -out {State}/sign.pvk");
            Run("openssl", $"crl2pkcs7 -nocrl -certfile {State}/sign.pem -outform DER -out {State}/sign.spc");
            Run("signcode", $"-spc {State}/sign.spc -v {State}/sign.pvk -a sha1 {exe}");
            return (unsigned, File.ReadAllBytes(exe));
        }

        /// <summary>The web app's pipe, which the server reports to; <see cref="CloseApp"/> is the app not running.</summary>
        public void OpenApp()
        {
            _appHost = new ServiceHost(App, ServiceAddresses.ServerAppPipeBase);
            _appHost.AddServiceEndpoint(typeof(IServerSvcToServerApp), BindingFactory.CreateNetNamedPipeBinding(), ServiceAddresses.ServerAppPipeUri);
            _appHost.Open();
        }

        public void CloseApp() => _appHost.Close();

        public void Dispose()
        {
            try
            {
                Kill(_client);
                Kill(_server);
                _appHost.Abort();
            }
            finally
            {
                Directory.Delete(State, true);
            }
        }
    }

    [CollectionDefinition("EndToEnd")]
    public class EndToEndCollection : ICollectionFixture<EndToEndFixture>
    {
    }
}
