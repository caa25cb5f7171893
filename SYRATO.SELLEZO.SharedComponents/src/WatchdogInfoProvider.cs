/*
 * Publishes a JSON snapshot of this service's endpoints and connected clients into a named,
 * machine-wide memory-mapped file so another process can read it, and refreshes it on a timer. The
 * constructor creates the mapping, grants the world SID read access, starts the timer and writes
 * once straight away. Every later write comes from the timer's Elapsed handler. Writes are
 * serialized through a named mutex whose name, like the mapping's, comes from the entry assembly.
 * Each write rebuilds the snapshot from the cached client list, and when that list is empty the
 * next refresh comes after 30 seconds instead of 15 minutes.
 */
using Common.Logging;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using LazyCache;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Timers;

namespace SYRATO.SELLEZO.SharedComponents_
{
    /// <summary>
    /// provides infos for the watchdog
    /// </summary>
    public class WatchdogInfoProvider : IWatchdogInfoProvider
    {
        /// <summary>
        /// Its Interval is changed on every write, so the refresh period switches between the
        /// normal and the short value at run time.
        /// </summary>
        private readonly System.Timers.Timer _watchdogInfoProviderTimer;
        private readonly double _interval;
        private readonly ILog _log;
        private readonly MemoryMappedFile _memoryMappedFile;
        private readonly Mutex _mutex;
        private readonly string _serviceName;
        private readonly IAppCache _appCache;

        /// <summary>
        /// initializes a new instance of <see cref="WatchdogInfoProvider"/>
        /// </summary>

        public WatchdogInfoProvider(IAppCache appCache)
        {
            // The normal refresh period is 15 minutes, or 900000 ms. Each write restores it before
            // possibly shortening it.
            _interval = TimeSpan.FromMinutes(15).TotalMilliseconds;

            _log = LogManager.GetLogger<WatchdogInfoProvider>();
            _appCache = appCache;

            _serviceName = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "UnknownServiceName";

            // The Global prefix makes the mutex, like the mapping, visible across sessions.
            // Because initiallyOwned is false, the constructor does not hold it, so the first
            // write must acquire it like any other.
            _mutex = new Mutex(initiallyOwned: false, name: $"Global\\{_serviceName}-Mutex", out _);
            string mmfName = $@"Global\{_serviceName}-MemoryMappedFile";

            // Create
            _memoryMappedFile = MemoryMappedFile.CreateNew(mmfName, 1000000);

            // Add a rule for Everyone to read
            var rule = new AccessRule<MemoryMappedFileRights>(
                    identity: new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    rights: MemoryMappedFileRights.Read,
                    type: AccessControlType.Allow
                );

            //Create an empty Memory Mapped File Security object.
            var mmfSecurity = new MemoryMappedFileSecurity();

            //Add the rule you created to the rules
            mmfSecurity.AddAccessRule(rule);

            //Set those security settings to the memory mapped file.
            // Mono has no access control on memory-mapped files (NotImplementedException), so there
            // the rule is not set.
            if (Type.GetType("Mono.Runtime") == null)
                _memoryMappedFile.SetAccessControl(mmfSecurity);

            _watchdogInfoProviderTimer = new(_interval);
            _watchdogInfoProviderTimer.Elapsed += (object sender, ElapsedEventArgs args) => WriteTimestampToSharedMemory();
            _watchdogInfoProviderTimer.Start();

            // Writing once here means the shared memory holds data before the first timer tick.
            WriteTimestampToSharedMemory();
        }

        /// <inheritdoc />
        public void WriteTimestampToSharedMemory()
        {
            try
            {
                // If the mutex isn't acquired within 30 seconds, the write throws. The outer catch
                // turns that into a logged no-op, and the previous snapshot stays in place.
                bool lockTaken = _mutex.WaitOne(TimeSpan.FromSeconds(30));

                if (lockTaken is false)
                {
                    throw new TimeoutException("Could not access SharedMemory. Mutex probably timed out");
                }

                try
                {
                    // Resetting the interval first means a write that finds clients returns to the
                    // 15-minute period after a run of 30-second ones.
                    _watchdogInfoProviderTimer.Interval = _interval;
                    using var serverMemoryStream = _memoryMappedFile.CreateViewStream();
                    using var serverBinaryWriter = new BinaryWriter(serverMemoryStream);

                    var wsm = new WatchdogSharedMemory
                    {
                        Endpoints =
                        [
                            new Endpoint() { Name = "FileService", EndpointUri = ServiceAddresses.FileServiceTcpUri.ToString(), WcfTransferMode = TransferMode.Streamed, EndpointType = "wcf"},
                            new Endpoint() { Name = "ServerService", EndpointUri = ServiceAddresses.ServerSvcTcpUri.ToString(), WcfTransferMode = TransferMode.Buffered, EndpointType = "wcf" },
                            new Endpoint() { Name = "TseApi", EndpointUri = ServiceAddresses.TseApiUri.ToString(), EndpointType = "rest" },
                            new Endpoint() { Name = "ConnectionInfoService", EndpointUri =  $"{ServiceAddresses.ConnectionInfoServiceRest}/client", EndpointType = "rest"},
                            new Endpoint() { Name = "AuthenticationService", EndpointUri =  $"{ServiceAddresses.AuthenticationServiceHttpsUri}", EndpointType = "rest"},
                        ],
                        ConnectedClients = _appCache.Get<List<ConnectedClients>>("ConnectedClientsHeartbeatCacheKey") ?? new List<ConnectedClients>()
                    };

                    // write shorter interval for a much faster server restart - nobody is connected, so nobody cares
                    if (wsm.ConnectedClients.Any() is false)
                    {
                        _watchdogInfoProviderTimer.Interval = TimeSpan.FromSeconds(30).TotalMilliseconds;
                    }

                    string json = JsonConvert.SerializeObject(wsm);
                    // BinaryWriter writes the string length-prefixed in UTF-8 at offset 0 of a
                    // fresh view, so a reader must read the prefix first. The JSON plus its prefix
                    // must fit in the 1000000-byte capacity.
                    serverBinaryWriter.Write(json);
                }
                finally
                {
                    // The mutex is released only after WaitOne succeeded, because the timeout path
                    // throws before this try is entered.
                    _mutex.ReleaseMutex();
                }
            }
            catch (Exception e)
            {
                // All failures, including timeouts, are only logged at trace level, so neither the
                // constructor's first call nor the timer handler passes an exception on.
                _log.Trace(m => m("FouL: WriteTimestampToSharedMemory()"), e);

                return;
            }
        }
    }
}
