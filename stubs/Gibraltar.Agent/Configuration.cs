// Stand-in for the Loupe agent (Gibraltar.Agent), written from the calls in SELLEZO; not the vendor's code.
using System;

namespace Gibraltar.Agent
{
    /// <summary>
    /// Handed to the Log.Initializing handlers once, before the session starts.
    /// </summary>
    public class LogInitializingEventArgs : EventArgs
    {
        public LogInitializingEventArgs(AgentConfiguration configuration)
        {
            Configuration = configuration;
        }

        public AgentConfiguration Configuration { get; }
    }

    public class AgentConfiguration
    {
        public PublisherConfiguration Publisher { get; } = new PublisherConfiguration();
        public ListenerConfiguration Listener { get; } = new ListenerConfiguration();
    }

    /// <summary>
    /// Names the session: the session file goes to a folder named after the product and is named after the
    /// application.
    /// </summary>
    public class PublisherConfiguration
    {
        public string ProductName { get; set; }
        public string ApplicationName { get; set; }
        public Version ApplicationVersion { get; set; }
    }

    /// <summary>
    /// What the agent records besides the messages. The stand-in records no performance counters and no
    /// assembly events, whatever is set here; the values are written to the session header.
    /// </summary>
    public class ListenerConfiguration
    {
        public bool EnableAssemblyEvents { get; set; } = true;
        public bool EnableDiskPerformance { get; set; } = true;
        public bool EnableNetworkPerformance { get; set; } = true;
        public bool EnableSystemPerformance { get; set; } = true;
    }
}
