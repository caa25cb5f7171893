namespace SYRATO.SELLEZO.SharedComponents_
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    /// <summary>
    /// What WatchdogInfoProvider writes as JSON into the shared memory for the watchdog: the service's
    /// endpoints and the clients that sent a heartbeat.
    /// </summary>
    public class WatchdogSharedMemory
    {
        public List<Endpoint> Endpoints { get; set; }

        public List<ConnectedClients> ConnectedClients { get; set; }
    }

    public class Endpoint
    {
        public string Name { get; set; }

        public string EndpointUri { get; set; }

        /// <summary>
        /// Only for "wcf" endpoints.
        /// </summary>
        public TransferMode? WcfTransferMode { get; set; }

        /// <summary>
        /// "wcf" or "rest".
        /// </summary>
        public string EndpointType { get; set; }
    }

    /// <summary>
    /// One client in the list cached under "ConnectedClientsHeartbeatCacheKey".
    /// </summary>
    public class ConnectedClients
    {
        public string MachineName { get; set; }

        public DateTime LastHeartbeat { get; set; }
    }
}
