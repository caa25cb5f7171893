// Stand-in for System.Diagnostics.Eventing.Reader (Windows event log, in System.Core; Mono lacks it), written from
// the calls of the SELLEZO ClientService: EventLogConfiguration (enable a log), EventLogWatcher over an EventLogQuery
// (a log name and an XPath filter on EventData), EventRecord (Id, time, XML). A log is a folder of event XML files
// (EventLogStore.Root/<log name>/<record id>.xml); EventLogStore.Write adds one, as the Task Scheduler stand-in does.
// The watcher polls its log every 200 ms and raises EventRecordWritten for each new matching record.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using System.Diagnostics.Eventing.Reader.Files;

namespace System.Diagnostics.Eventing.Reader
{
    public enum PathType
    {
        LogName = 1,
        FilePath = 2
    }

    public class EventLogConfiguration
    {
        public EventLogConfiguration(string logName)
        {
            LogName = logName;
            IsEnabled = EventLogStore.IsEnabled(logName);
        }

        public string LogName { get; }

        public bool IsEnabled { get; set; }

        public void SaveChanges()
        {
            EventLogStore.SetEnabled(LogName, IsEnabled);
        }
    }

    public class EventLogQuery
    {
        public EventLogQuery(string path, PathType pathType, string query)
        {
            Path = path;
            PathType = pathType;
            Query = query;
        }

        public string Path { get; }
        public PathType PathType { get; }
        public string Query { get; }

        /// <summary>
        /// The XPath forms the callers write: "*" or conditions Data[@Name='x']='y' on EventData, all of which must hold.
        /// </summary>
        internal bool Matches(EventRecord record)
        {
            var conditions = Regex.Matches(Query ?? "*", @"Data\[@Name='([^']*)'\]='([^']*)'").Cast<Match>();
            return conditions.All(c => record.GetData(c.Groups[1].Value) == c.Groups[2].Value);
        }
    }

    public class EventRecord : IDisposable
    {
        private readonly XDocument _xml;

        internal EventRecord(string xml)
        {
            _xml = XDocument.Parse(xml);
        }

        private XElement System => _xml.Root.Elements().First(x => x.Name.LocalName == "System");

        private string SystemValue(string name) => System.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value;

        public int Id => int.Parse(SystemValue("EventID"));

        public long? RecordId => long.Parse(SystemValue("EventRecordID"));

        public string LogName => SystemValue("Channel");

        public string ProviderName => (string)System.Elements().First(x => x.Name.LocalName == "Provider").Attribute("Name");

        public string MachineName => SystemValue("Computer");

        public DateTime? TimeCreated =>
            DateTime.Parse((string)System.Elements().First(x => x.Name.LocalName == "TimeCreated").Attribute("SystemTime"), null, Globalization.DateTimeStyles.RoundtripKind).ToLocalTime();

        internal string GetData(string name) =>
            _xml.Descendants().FirstOrDefault(x => x.Name.LocalName == "Data" && (string)x.Attribute("Name") == name)?.Value;

        public string ToXml() => _xml.ToString(SaveOptions.DisableFormatting);

        public void Dispose()
        {
        }
    }

    public sealed class EventRecordWrittenEventArgs : EventArgs
    {
        internal EventRecordWrittenEventArgs(EventRecord record, Exception exception)
        {
            EventRecord = record;
            EventException = exception;
        }

        public EventRecord EventRecord { get; }

        public Exception EventException { get; }
    }

    public class EventLogWatcher : IDisposable
    {
        private readonly EventLogQuery _query;
        private Timer _timer;
        private long _lastRecordId;
        private int _polling;

        public EventLogWatcher(EventLogQuery eventQuery)
        {
            _query = eventQuery;
        }

        public event EventHandler<EventRecordWrittenEventArgs> EventRecordWritten;

        public bool Enabled
        {
            get => _timer != null;
            set
            {
                if (value && _timer == null)
                {
                    // Only records written after the watcher is enabled are reported.
                    _lastRecordId = EventLogStore.LastRecordId(_query.Path);
                    _timer = new Timer(_ => Poll(), null, 200, 200);
                }
                else if (!value)
                {
                    _timer?.Dispose();
                    _timer = null;
                }
            }
        }

        private void Poll()
        {
            if (Interlocked.Exchange(ref _polling, 1) == 1)
            {
                return;
            }

            try
            {
                foreach (var (recordId, xml) in EventLogStore.ReadAfter(_query.Path, _lastRecordId))
                {
                    _lastRecordId = recordId;
                    if (_timer == null)
                    {
                        return;
                    }

                    EventRecord record = null;
                    Exception exception = null;
                    try
                    {
                        record = new EventRecord(xml);
                        if (!_query.Matches(record))
                        {
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }

                    EventRecordWritten?.Invoke(this, new EventRecordWrittenEventArgs(record, exception));
                }
            }
            finally
            {
                Interlocked.Exchange(ref _polling, 0);
            }
        }

        public void Dispose()
        {
            Enabled = false;
        }
    }
}

namespace System.Diagnostics.Eventing.Reader.Files
{
    /// <summary>
    /// The folders that hold the logs: SELLEZO_WINDOWS_STUBS, else &lt;temp&gt;/SYRATO-Windows-Stubs.
    /// </summary>
    public static class EventLogStore
    {
        private static readonly object WriteLock = new object();

        public static string Root =>
            Path.Combine(Environment.GetEnvironmentVariable("SELLEZO_WINDOWS_STUBS") ?? Path.Combine(Path.GetTempPath(), "SYRATO-Windows-Stubs"), "EventLog");

        private static string LogDirectory(string logName) => Path.Combine(Root, logName.Replace('/', '_'));

        public static bool IsEnabled(string logName) => File.Exists(Path.Combine(LogDirectory(logName), "enabled"));

        public static void SetEnabled(string logName, bool enabled)
        {
            Directory.CreateDirectory(LogDirectory(logName));
            var flag = Path.Combine(LogDirectory(logName), "enabled");
            if (enabled)
            {
                File.WriteAllText(flag, string.Empty);
            }
            else
            {
                File.Delete(flag);
            }
        }

        internal static long LastRecordId(string logName) => RecordIds(logName).DefaultIfEmpty(0).Max();

        private static IEnumerable<long> RecordIds(string logName) =>
            Directory.Exists(LogDirectory(logName))
                ? Directory.GetFiles(LogDirectory(logName), "*.xml").Select(x => long.Parse(Path.GetFileNameWithoutExtension(x)))
                : Enumerable.Empty<long>();

        internal static IEnumerable<(long, string)> ReadAfter(string logName, long recordId) =>
            RecordIds(logName).Where(x => x > recordId).OrderBy(x => x).ToList()
                .Select(x => (x, File.ReadAllText(Path.Combine(LogDirectory(logName), x.ToString("D12") + ".xml"))));

        /// <summary>
        /// Writes an event with its EventData (name, value pairs) when the log is enabled; returns false otherwise.
        /// </summary>
        public static bool Write(string logName, string provider, int eventId, params (string Name, string Value)[] data)
        {
            if (!IsEnabled(logName))
            {
                return false;
            }

            lock (WriteLock)
            {
                var recordId = LastRecordId(logName) + 1;
                XNamespace ns = "http://schemas.microsoft.com/win/2004/08/events/event";
                var xml = new XElement(ns + "Event",
                    new XElement(ns + "System",
                        new XElement(ns + "Provider", new XAttribute("Name", provider)),
                        new XElement(ns + "EventID", eventId),
                        new XElement(ns + "TimeCreated", new XAttribute("SystemTime", DateTime.UtcNow.ToString("o"))),
                        new XElement(ns + "EventRecordID", recordId),
                        new XElement(ns + "Channel", logName),
                        new XElement(ns + "Computer", Environment.MachineName)),
                    new XElement(ns + "EventData", data.Select(x => new XElement(ns + "Data", new XAttribute("Name", x.Name), x.Value))));
                var file = Path.Combine(LogDirectory(logName), recordId.ToString("D12") + ".xml");
                File.WriteAllText(file + ".tmp", xml.ToString(SaveOptions.DisableFormatting));
                File.Move(file + ".tmp", file);
            }

            return true;
        }
    }
}
