using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using Xunit;

namespace ServerService.Tests
{
    /// <summary>
    /// Starts the ServerService once for all tests the way the README does (scripts/start-server.sh, from the
    /// server's output folder, in the console) and stops it (its whole process group) at the end.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private static string _registry;
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        public ServerFixture()
        {
            var binDir = AppDomain.CurrentDomain.BaseDirectory;
            var root = binDir;
            while (!File.Exists(Path.Combine(root, "scripts", "start-server.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            State = Path.Combine(Path.GetTempPath(), "sellezo-server-tests-" + Guid.NewGuid().ToString("N"));

            var start = new ProcessStartInfo("setsid", "bash scripts/start-server.sh")
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["SELLEZO_STATE"] = State;
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(State, "data");
            // The server writes its SYRATO.config at run time (single-workstation mode) and keeps its file store next to
            // it, so it runs from a copy of its output folder.
            var serverDir = Path.Combine(State, "server");
            Directory.CreateDirectory(State);
            Process.Start("cp", $"-a \"{Path.Combine(root, "SYRATO.SELLEZO.ServerService", "bin", Path.GetFileName(binDir.TrimEnd('/')))}\" \"{serverDir}\"")?.WaitForExit();
            start.EnvironmentVariables["SERVER_DIR"] = serverDir;
            // A registry of its own, empty: the server computes the machine's SELLEZO id and stores it there.
            _registry = Path.Combine(State, "registry");
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = _registry;
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            var until = DateTime.Now.AddMinutes(3);
            // The hosts print their endpoints only when Environment.UserInteractive (never under Mono), so the
            // log tells when all six are open; the server's own SignalR client registers last. No port is probed: under Mono
            // a bare connect leaves a net.tcp listener a channel whose socket is gone, and the next connection it accepts
            // (the first call) is dropped unread.
            while (CountInLog("erfolgreich geöffnet") < 6 || CountInLog("RegisterServerSvc") < 1)
            {
                if (_process.HasExited || DateTime.Now > until)
                    throw new InvalidOperationException("ServerService did not open all hosts:\n" + Output + Log);
                Thread.Sleep(500);
            }

            // HTTPS callers accept exactly the certificate start-server.sh made for the server's ports.
            var certificate = File.ReadAllBytes(Path.Combine(State, "tls", "cert.cer"));
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => c.GetRawCertData().SequenceEqual(certificate);
        }

        public string State { get; }

        /// <summary>Calls the server the way the web app does: over its pipe (net.tcp on the loopback under Mono).</summary>
        public static TResult ServerApp<TResult>(Func<IServerAppToServerSvc, TResult> call) =>
            ChannelFactoryBuilder.GetPipeFactory<IServerAppToServerSvc>(ServiceAddresses.ServerSvcPipeUri).CreateChannel().Execute(call);

        public static void ServerApp(Action<IServerAppToServerSvc> call) =>
            ChannelFactoryBuilder.GetPipeFactory<IServerAppToServerSvc>(ServiceAddresses.ServerSvcPipeUri).CreateChannel().Execute(call);

        /// <summary>
        /// The machine's SELLEZO id as the server stored it once computed (HKLM\Software\SYRATO\SELLEZO_Server, value
        /// Sellezo_Id); empty before the server first needs it.
        /// </summary>
        public static string SellezoId
        {
            get
            {
                var values = Path.Combine(_registry, "LocalMachine", "software", "syrato", "sellezo_server", "values.xml");
                return File.Exists(values) ? Regex.Match(File.ReadAllText(values), @"name=""Sellezo_Id""\s+type=""string"">([^<]*)<").Groups[1].Value : string.Empty;
            }
        }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        /// <summary>The text of the server's Loupe session log (the Gibraltar stand-in writes it under XDG_DATA_HOME).</summary>
        public string Log =>
            string.Join("\n", Directory.GetFiles(Path.Combine(State, "data"), "*.log", SearchOption.AllDirectories)
                .Select(f => File.ReadAllText(f)));

        private int CountInLog(string text)
        {
            try
            {
                return Log.Split('\n').Count(x => x.Contains(text));
            }
            catch (IOException)
            {
                return 0;
            }
        }

        public void Dispose()
        {
            // The server runs in a session of its own (script), so it and the stand-ins are ended by the pids the
            // start script wrote, the script itself by its process group.
            var pids = new[] { "server.pid", "standins.pid" }.Select(f => Path.Combine(State, f)).Where(File.Exists)
                .SelectMany(f => File.ReadAllText(f).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToList();
            Process.Start("kill", "-TERM " + string.Join(" ", pids) + " -- -" + _process.Id)?.WaitForExit();
            _process.WaitForExit(10000);
            // The next fixture of the test run binds the same ports: wait until the server and the stand-ins are gone.
            for (var i = 0; i < 60 && pids.Any(p => Directory.Exists("/proc/" + p)); i++)
                Thread.Sleep(500);
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
