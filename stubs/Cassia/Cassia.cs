// Stand-in for Cassia (Windows terminal-services sessions through wtsapi32), written from the SELLEZO ClientService's
// calls: the local server's sessions and their log-off. On this machine a session is a login line of `who`
// (utmp: user and terminal); Logoff ends the processes on that terminal (pkill -KILL -t <terminal>).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;

namespace Cassia
{
    public enum ConnectionState
    {
        Active,
        Connected,
        ConnectQuery,
        Shadowing,
        Disconnected,
        Idle,
        Listening,
        Reset,
        Down,
        Init
    }

    public interface ITerminalServicesSession
    {
        int SessionId { get; }
        string UserName { get; }
        NTAccount UserAccount { get; }
        ConnectionState ConnectionState { get; }
        string WindowStationName { get; }
        void Logoff();
        void Logoff(bool synchronous);
    }

    public interface ITerminalServer : IDisposable
    {
        void Open();
        IList<ITerminalServicesSession> GetSessions();
    }

    public interface ITerminalServicesManager
    {
        ITerminalServer GetLocalServer();
    }

    public class TerminalServicesManager : ITerminalServicesManager
    {
        public ITerminalServer GetLocalServer() => new LocalTerminalServer();
    }

    internal class LocalTerminalServer : ITerminalServer
    {
        /// <summary>Command that lists the logins; a setting for tests (SELLEZO_WHO_COMMAND), else `who`.</summary>
        internal static string WhoCommand => Environment.GetEnvironmentVariable("SELLEZO_WHO_COMMAND") ?? "who";

        public void Open()
        {
        }

        public IList<ITerminalServicesSession> GetSessions()
        {
            var lines = Run(WhoCommand, "").Split('\n').Where(x => x.Trim().Length > 0);
            var id = 0;
            return lines.Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(x => x.Length >= 2)
                .Select(x => (ITerminalServicesSession)new LocalSession(++id, x[0], x[1]))
                .ToList();
        }

        public void Dispose()
        {
        }

        internal static string Run(string file, string arguments)
        {
            var parts = file.Split(' ');
            var process = Process.Start(new ProcessStartInfo(parts[0], string.Join(" ", parts.Skip(1).Concat(new[] { arguments })).Trim())
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    internal class LocalSession : ITerminalServicesSession
    {
        public LocalSession(int sessionId, string userName, string terminal)
        {
            SessionId = sessionId;
            UserName = userName;
            WindowStationName = terminal;
        }

        public int SessionId { get; }
        public string UserName { get; }
        public NTAccount UserAccount => new NTAccount(Environment.MachineName, UserName);
        public ConnectionState ConnectionState => ConnectionState.Active;
        public string WindowStationName { get; }

        public void Logoff() => Logoff(false);

        public void Logoff(bool synchronous)
        {
            // SELLEZO_LOGOFF_COMMAND replaces pkill in tests, so no session of this machine is ended there.
            var command = Environment.GetEnvironmentVariable("SELLEZO_LOGOFF_COMMAND") ?? "pkill -KILL -t";
            LocalTerminalServer.Run(command, WindowStationName);
        }
    }
}
