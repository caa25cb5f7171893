/*
 * Receives notifications from the server service through the IServerSvcToServerApp contract and
 * re-raises each one as a .NET event for listeners in this process. Each contract method wraps its
 * arguments in a new event-args object and invokes one matching event, either directly or through
 * a Raise helper. Nothing else is stored, so the subscribed handlers are the only shared state.
 * Handlers run synchronously on the thread that delivered the call, in subscription order, and the
 * contract method returns only after all of them finish. An exception thrown by a handler stops
 * the remaining handlers and propagates out of the contract method.
 */
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Collections.Generic;
using System.ServiceModel;

namespace SYRATO.SELLEZO.ServerApp_
{
    /// <summary>
    /// Argument types for the events that ServerAppSvc raises toward the site's listeners.
    /// </summary>
    public class ClientSoftwareReceivedEventArgs
    {
        public string MachineName { get; set; }
        /// <summary>
        /// Holds the very sequence given to SendClientSoftware, not a copy; if that sequence is
        /// lazy, each handler that enumerates it runs the enumeration again.
        /// </summary>
        public IEnumerable<SoftwareDto> SoftwareDtos { get; set; }
    }

    public class AdminUserUsageInfoEventArgs
    {
        public AdminUserUsageInfo AdminUserUsageInfo { get; set; }
    }

    public class ClientUpdatedEventArgs
    {
        public ClientExtendedDto ClientExtendedDto { get; set; }
    }

    public class ClientServerRestartResultEventArgs
    {
        public string MachineName { get; set; }
        /// <summary>
        /// Filled from the serverRestartResult parameter of SendServiceRestartResult.
        /// </summary>
        public bool ServiceRestartResult { get; set; }
    }

    public class ClientUserSessionsReceivedEventArgs
    {
        public string MachineName { get; set; }

        public IEnumerable<UserAccountWithConnectionState> UserAccountWithConnectionStates { get; set; }
    }

    public class ClientDataUpdatedEventArgs
    {
        public string MachineName { get; set; }
    }

    public class ClientStatusChangedEventArgs
    {
        public string MachineName { get; set; }

        public string Process { get; set; }

        public ClientStatus ClientStatus { get; set; }
    }

    public class TaskEventRecordWrittenEventArgs
    {
        public string MachineName { get; set; }
    }

    public class MessageReceivedEventArgs
    {
        public string Message { get; set; }

        public string User { get; set; }
    }

    public class ClientRegAsmPossibleStatusEventArgs
    {
        public string MachineName { get; set; }

        public bool RegAsmPossible { get; set; }
    }

    public class SendClientHeartbeatEventArgs
    {
        public string MachineName { get; set; }
    }

    /// <summary>
    /// A single instance with Multiple concurrency, so callbacks from the server service can raise
    /// events on several threads at once; handlers must be thread-safe.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
    ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServerAppSvc : IServerSvcToServerApp
    {
        /// <summary>
        /// Subscribers attach to the single service instance and stay attached for its lifetime.
        /// </summary>
        public event TaskEventRecordWrittenEventHandler OnTaskEventRecordWritten;
        /// <summary>
        /// Each event is raised with this instance as sender and a fresh args object per call, so
        /// no args instance is shared between two notifications.
        /// </summary>
        public event MessageReceivedEventHandler OnMessageReceived;
        public event ClientStatusChangedEventHandler OnClientStatusChanged;
        public event ClientDataUpdatedEventHandler OnClientDataUpdated;
        public event ClientUserSessionsReceivedEventHandler OnClientUserSessionsReceived;
        public event ClientServerRestartResultReceivedEventHandler OnServiceRestartResultReceived;
        public event ClientUpdatedEventHandler OnClientUpdated;
        public event ClientRegAsmPossibleStatusHandler OnClientRegAsmPossibleStatusReceived;
        public event ClientSoftwareReceivedHandler OnClientSoftwareReceived;
        public event AdminUserUsageInfoReceivedHandler OnAdminUserUsageInfoReceived;
        public event SendClientHeartbeatHandler OnSendClientHeartbeatReceived;

        /// <summary>
        /// Routed through the virtual helper so that an override in a subclass also applies to
        /// calls arriving over the contract.
        /// </summary>
        public void TaskEventRecordWritten(string machineName)
        {
            RaiseTaskEventRecordWritten(machineName);
        }

        /// <summary>
        /// Only the machine name, process and status are passed on from ClientWithStatus.
        /// </summary>
        public void SendClientStatus(ClientWithStatus clientWithStatus)
        {
            RaiseClientStatusChanged(clientWithStatus);
        }

        public void ClientDataUpdated(string machineName)
        {
            RaiseClientDataUpdated(machineName);
        }

        public void SendUserSessions(IEnumerable<UserAccountWithConnectionState> userAccountWithConnectionStates, string machineName)
        {
            // With no subscriber the `?.` makes this a no-op, and the notification is silently
            // dropped.
            OnClientUserSessionsReceived?.Invoke(this, new ClientUserSessionsReceivedEventArgs()
            {
                MachineName = machineName,
                UserAccountWithConnectionStates = userAccountWithConnectionStates,
            });
        }

        public void SendServiceRestartResult(bool serverRestartResult, string machineName)
        {
            // The `?.` reads the delegate only once, so a handler unsubscribed on another thread
            // between the check and the call cannot cause a null reference here.
            OnServiceRestartResultReceived?.Invoke(this, new ClientServerRestartResultEventArgs()
            {
                MachineName = machineName,
                ServiceRestartResult = serverRestartResult
            });
        }

        /// <summary>
        /// A null client is not rejected; handlers then receive args whose ClientExtendedDto is
        /// null.
        /// </summary>
        public void SendClient(ClientExtendedDto client)
        {
            OnClientUpdated?.Invoke(this, new ClientUpdatedEventArgs()
            {
                ClientExtendedDto = client,
            });
        }

        public void SendClientRegAsmPossible(bool regAsmPossible, string machineName)
        {
            OnClientRegAsmPossibleStatusReceived?.Invoke(this, new ClientRegAsmPossibleStatusEventArgs()
            {
                MachineName = machineName,
                RegAsmPossible = regAsmPossible,
            });
        }

        public void SendClientHeartbeat(string machineName)
        {
            // Only the machine name is carried and no time is recorded, so a handler that tracks
            // liveness has to take the time itself.
            OnSendClientHeartbeatReceived?.Invoke(this, new SendClientHeartbeatEventArgs()
            {
                MachineName = machineName,
            });
        }

        public void SendClientSoftware(IEnumerable<SoftwareDto> software, string machineName)
        {
            OnClientSoftwareReceived?.Invoke(this, new ClientSoftwareReceivedEventArgs()
            {
                MachineName = machineName,
                SoftwareDtos = software,
            });
        }

        public void SendAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo)
        {
            // The AdminUserUsageInfo object is passed on as given, including when it is null.
            OnAdminUserUsageInfoReceived?.Invoke(this, new AdminUserUsageInfoEventArgs()
            {
                AdminUserUsageInfo = adminUserUsageInfo
            });
        }

        /// <summary>
        /// The arguments arrive as user then message and are passed on in that same order.
        /// </summary>
        public void BroadcastMessageToServer(string user, string message)
        {
            RaiseMessageReceived(user, message);
        }

        /// <summary>
        /// Private and non-virtual, unlike the two protected helpers, so a subclass cannot
        /// intercept this event.
        /// </summary>
        private void RaiseClientDataUpdated(string machineName)
        {
            OnClientDataUpdated?.Invoke(this, new ClientDataUpdatedEventArgs()
            {
                MachineName = machineName,
            });
        }

        private void RaiseClientStatusChanged(ClientWithStatus clientWithStatus)
        {
            // A null clientWithStatus throws here before any handler is called.
            OnClientStatusChanged?.Invoke(this, new ClientStatusChangedEventArgs()
            {
                MachineName = clientWithStatus.MachineName,
                Process = clientWithStatus.Process,
                ClientStatus = clientWithStatus.ClientStatus,
            });
        }

        /// <summary>
        /// Virtual so a subclass can change how this event is raised or intercept it.
        /// </summary>
        protected virtual void RaiseTaskEventRecordWritten(string machineName)
        {
            OnTaskEventRecordWritten?.Invoke(this, new TaskEventRecordWrittenEventArgs()
            {
                MachineName = machineName
            });
        }

        /// <summary>
        /// An override that does not call this base version stops OnMessageReceived from being
        /// raised at all.
        /// </summary>
        protected virtual void RaiseMessageReceived(string user, string message)
        {
            OnMessageReceived?.Invoke(this, new MessageReceivedEventArgs()
            {
                User = user,
                Message = message,
            });
        }
    }
}
