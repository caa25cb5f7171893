// Stand-in for the Loupe agent (Gibraltar.Agent), written from the calls in SELLEZO; not the vendor's code.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Gibraltar.Agent
{
    /// <summary>
    /// The first StartSession or Write starts the session: Initializing is raised once, then the file
    /// "{LocalApplicationData}/Gibraltar/Local Logs/{ProductName}/{ApplicationName}_{start}_{process id}.log"
    /// (or the same below the temp folder) is opened and every message becomes one line there (exceptions follow on further lines).
    /// EndSession writes the status and reason; messages written afterwards still go to the same file.
    /// Nothing is published to a Loupe server.
    /// </summary>
    public static class Log
    {
        public delegate void InitializingEventHandler(object sender, LogInitializingEventArgs e);

        public static event InitializingEventHandler Initializing;

        private static readonly object Sync = new object();
        private static AgentConfiguration _configuration;
        private static StreamWriter _writer;

        public static void StartSession(string reason)
        {
            lock (Sync)
            {
                EnsureSession(reason);
            }
        }

        public static void EndSession()
        {
            EndSession(SessionStatus.Normal, string.Empty);
        }

        public static void EndSession(string reason)
        {
            EndSession(SessionStatus.Normal, reason);
        }

        public static void EndSession(SessionStatus endingStatus, string reason)
        {
            lock (Sync)
            {
                _writer?.WriteLine("{0} Session ended: {1} {2}", Now(), endingStatus, reason);
            }
        }

        /// <summary>
        /// skipFrames counts the frames between the caller of Write and the method named as the source.
        /// The stand-in writes every message at once, so both write modes return when it is in the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(LogMessageSeverity severity, string logSystem, int skipFrames, Exception exception, LogWriteMode writeMode,
            string detailsXml, string category, string caption, string description, params object[] args)
        {
            var method = new StackFrame(Math.Max(0, skipFrames) + 1, false).GetMethod();
            var source = method == null ? string.Empty : method.DeclaringType?.FullName + "." + method.Name;
            if (description != null && args != null && args.Length > 0)
            {
                description = string.Format(CultureInfo.CurrentCulture, description, args);
            }

            lock (Sync)
            {
                EnsureSession(null);
                _writer.WriteLine("{0} {1,-11} {2} {3} [{4}] {5}{6}{7}", Now(), severity, logSystem, category, source, caption,
                    string.IsNullOrEmpty(description) ? string.Empty : " - " + description,
                    string.IsNullOrEmpty(detailsXml) ? string.Empty : " " + detailsXml);
                if (exception != null)
                {
                    _writer.WriteLine(exception);
                }
            }
        }

        private static void EnsureSession(string reason)
        {
            if (_configuration == null)
            {
                var entry = Assembly.GetEntryAssembly();
                _configuration = new AgentConfiguration();
                _configuration.Publisher.ProductName = "Gibraltar";
                _configuration.Publisher.ApplicationName = entry?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName;
                _configuration.Publisher.ApplicationVersion = entry?.GetName().Version;
                Initializing?.Invoke(null, new LogInitializingEventArgs(_configuration));
            }
            if (_writer == null)
            {
                Open(_configuration, reason);
            }
        }

        private static void Open(AgentConfiguration configuration, string reason)
        {
            // A user without a writable profile (e.g. the web server's) logs below the temp folder.
            var baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var folder = Path.Combine(string.IsNullOrEmpty(baseFolder) ? Path.GetTempPath() : baseFolder, "Gibraltar", "Local Logs", FileName(configuration.Publisher.ProductName));
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                folder = Path.Combine(Path.GetTempPath(), "Gibraltar", "Local Logs", FileName(configuration.Publisher.ProductName));
                Directory.CreateDirectory(folder);
            }
            var file = Path.Combine(folder, string.Format("{0}_{1:yyyy-MM-dd_HH-mm-ss}_{2}.log", FileName(configuration.Publisher.ApplicationName), DateTime.Now, Process.GetCurrentProcess().Id));
            _writer = new StreamWriter(new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            _writer.WriteLine("{0} Session started: {1} {2} {3} on {4} ({5}) - {6}", Now(), configuration.Publisher.ProductName, configuration.Publisher.ApplicationName,
                configuration.Publisher.ApplicationVersion, Environment.MachineName, Environment.OSVersion, reason);
            var listener = configuration.Listener;
            _writer.WriteLine("{0} Listener: AssemblyEvents={1} DiskPerformance={2} NetworkPerformance={3} SystemPerformance={4} (not recorded by this stand-in)", Now(),
                listener.EnableAssemblyEvents, listener.EnableDiskPerformance, listener.EnableNetworkPerformance, listener.EnableSystemPerformance);
        }

        private static string FileName(string name)
        {
            return new string((name ?? string.Empty).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
