using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ServerService.Tests
{
    /// <summary>
    /// Starts the ServerService once for all tests the way the README does (scripts/start-server.sh, from the
    /// server's output folder, in the console) and stops it (its whole process group) at the end.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private static readonly int[] Ports = { 31338, 31339, 31341, 31342, 31345, 31346, 31348, 31350, 31361, 31363, 31364, 31365, 31366 };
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
            start.EnvironmentVariables["SERVER_DIR"] = Path.Combine(root, "037_SYRATOSELLEZO", "bin",
                binDir.Contains("/bin/Release/") ? "Release" : "Debug");
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            var until = DateTime.Now.AddMinutes(3);
            while (!Ports.All(IsOpen) || Output.Split('\n').Count(x => x.StartsWith("Endpoints:")) < 6)
            {
                if (_process.HasExited || DateTime.Now > until)
                    throw new InvalidOperationException("ServerService did not open all hosts:\n" + Output);
                Thread.Sleep(500);
            }
        }

        public string State { get; }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        /// <summary>The text of the server's Loupe session log (the Gibraltar stand-in writes it under XDG_DATA_HOME).</summary>
        public string Log =>
            string.Join("\n", Directory.GetFiles(Path.Combine(State, "data"), "*.log", SearchOption.AllDirectories)
                .Select(f => File.ReadAllText(f)));

        private static bool IsOpen(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                Process.Start("kill", "-TERM -- -" + _process.Id)?.WaitForExit();
            _process.WaitForExit(10000);
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
