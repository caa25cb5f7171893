/*
 * Relays commands and replies between one server service and many client services over a SignalR
 * hub. Each machine first registers its current connection under a machine name in the shared
 * connection store. Commands are then sent by name to one client, to a list of clients, or to
 * every connection. Client replies go to the connection registered as the server service, tagged
 * with the sender's machine name, which is looked up from the caller's connection id. Clients must
 * register before they can be reached by name, and the server service must register before any
 * reply can reach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Common.Logging;

using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace SYRATO.SELLEZO.SignalRComponents_.Hubs
{
	/// <summary>
	/// der Hub zum .ClientSVC und zum .ServerSVC
	/// </summary>
	public class ServerSvcToClientSvcHub : Hub
	{
		/// <summary>
		/// SignalR builds a new hub instance for each call, so every mapping that must last between
		/// calls lives in this store, not in hub fields.
		/// </summary>
		private readonly IConnectionIdToClientStore _connectionIdToClientStore;
		private readonly ILog _log = global::Common.Logging.LogManager.GetLogger<ServerSvcToClientSvcHub>();

		#region ~

		public ServerSvcToClientSvcHub( IConnectionIdToClientStore connectionIdToClientStore )
		{
			_connectionIdToClientStore = connectionIdToClientStore;
		}

		#endregion

		#region Member

		/// <summary>
		/// Called by each client service, so that later commands naming this machine reach the
		/// connection that made this call.
		/// </summary>
		public void RegisterClient( string machineName )
		{
			_connectionIdToClientStore.AddOrUpdateClient( Context.ConnectionId, machineName );
			_log.Info( m => m( "Client {0} connected to Server", machineName ) );
		}

		public void RegisterServerSvc( string machineName )
		{
			// The argument order is name first, then connection id, which is the reverse of
			// AddOrUpdateClient.
			_connectionIdToClientStore.RegisterServerSvc( machineName , Context.ConnectionId);

			_log.Info( m => m( "Server {0} connected to Server", machineName ) );
		}

		public void Install( string machineName, FileInformationDto fileInfo )
		{
			var (exist, id) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			// When the name is unknown, the command is dropped and the caller gets no reply; most
			// of the single-machine commands below follow this pattern.
			if( exist )
			{
				Clients.Client( id ).Install( fileInfo  );
			}
		}

		public void InstallAll( FileInformationDto fileInfo )
		{
			_log.Trace( m => m( "Installation wird ausgeführt. Parameter: {0}, {1}", fileInfo.Id, fileInfo.Parameters ) );

			// Clients.All also includes the caller and the server service's own connection.
			Clients.All.Install( fileInfo );
		}

		public void GetConnectedClients()
		{
			var connectedClients = _connectionIdToClientStore.GetConnectedClients();

			// Only the requester gets the list; other connections are not told.
			Clients.Caller.GetConnectedClients( connectedClients );
		}

		public void GetStatus( string machineName )
		{
			var (exist, id) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			// A known client answers later through SendStatus. An unknown name gets an immediate
			// Error status, so the requester always gets an answer in both cases.
			if( exist )
			{
				Clients.Client( id ).GetStatus();
			}
			else
			{
				Clients.Caller.SendClientStatus( new ClientWithStatus { MachineName = machineName, ClientStatus = ClientStatus.Error } );
			}
		}

		public void SendStatus( ClientWithStatus clientStatus )
		{
			var serverConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId(  );

			// The status goes to the registered server service, not to whichever connection called
			// GetStatus.
			Clients.Client( serverConnectionId ).SendClientStatus( clientStatus );
		}

		public void InstallClientsWithLogOff( IEnumerable<string> machineNames, FileInformationDto fileInfo )
		{
			// ToList materialises the lookup once, because Clients.Clients takes a list of
			// connection ids.
			var connectionsIds = _connectionIdToClientStore.GetConnectionIdsByName( machineNames ).ToList();
			Clients.Clients( connectionsIds ).InstallClientsWithLogOff( fileInfo );
		}

		public void ShowLogOffWarning( string machineName, string mailSentTo )
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).ShowLogOffWarning( mailSentTo );
			}
		}

		public void NotifyLogOffUsers( IReadOnlyList<UserAccountWithConnectionState> userAccountWithConnectionStates )
		{
			var serverConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId( );
			// The exist flag is ignored, so the reply is forwarded even when the calling
			// connection has no registered machine name.
			var (_, machineName) = _connectionIdToClientStore.TryGetMachineNameById( Context.ConnectionId );
			Clients.Client( serverConnectionId ).NotifyLogOffUsers( userAccountWithConnectionStates, machineName );
		}

		public void SendAllClientsInfo()
		{
			Clients.All.SendClientInfo( );
		}

		public void SendClientInfo( string machineName )
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).SendClientInfo( machineName );
			}
		}

		public void SendClientRegAsmPossible( string machineName )
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).SendClientRegAsmPossible( machineName );
			}
		}

		public void SendClientHeartbeat( string machineName )
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).SendClientHeartbeat( machineName );
			}
		}

		public void BroadcastMessageToClient( string user, string message )
		{
			Clients.All.BroadcastMessageToClient( user, message );
		}

		public async Task BroadcastServerShutdown()
		{
			await Clients.All.BroadcastServerShutdown();
		}

		public void LogOffUsers( string machineName )
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).LogOffUsers();
			}
			else
			{
				// Replies with an empty session list in the same shape a client would send, so the
				// requester can handle unreachable machines like machines with no users.
				Clients.Caller.NotifyLogOffUsers( Enumerable.Empty<UserAccountWithConnectionState>(), machineName );
			}
		}

		// SignalR unterscheidet Überladungen nur nach der Anzahl der Parameter: die Liste bekommt einen eigenen Namen.
		[HubMethodName( "getUserSessionsOfMachines" )]
		public void GetUserSessions( IEnumerable<string> machineNames )
		{
			var connectionsIds = _connectionIdToClientStore.GetConnectionIdsByName( machineNames ).ToList();

			// Each resolved client gets the same parameterless request and later answers through
			// NotifyUserSessions.
			Clients.Clients( connectionsIds ).GetUserSessions( );
		}

		public void GetUserSessions( string machineName )
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).GetUserSessions( );
			}
		}

		public void GetAllUserSessions( )
		{
			// Same request as above, sent to every connection without looking up any names.
			Clients.All.GetUserSessions( );
		}

		public void NotifyUserSessions( IReadOnlyList<UserAccountWithConnectionState> userAccountWithConnectionStates )
		{
			var serverConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId( );

			// The sender's machine name comes from its connection id, so clients do not send their
			// own name with the reply.
			var (_, machineName) = _connectionIdToClientStore.TryGetMachineNameById( Context.ConnectionId );

			Clients.Client( serverConnectionId ).NotifyUserSessions( userAccountWithConnectionStates , machineName);
		}

		[Obsolete( "war zu gefährlich" )]
		public void RestartAll()
		{
			// This loop only writes trace entries; the restart itself is one broadcast to all
			// connections after it.
			foreach( var client in _connectionIdToClientStore.GetConnectedClients() )
			{
				_log.Trace( m => m("{0} Neustart wird ausgeführt.", client) );
			}

			Clients.All.Restart();
		}

		public void Restart(string machineName)
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).Restart();
			}
		}

		public void Shutdown(string machineName)
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).Shutdown();
			}
		}

		public void CancelTasks(string machineName)
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).CancelTasks();
			}
		}

		public void StartVncServer( string machineName )
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).StartVncServer();
			}
		}

		#region Services

		public void ChangeServerAddress(string address)
		{
			// Every connection gets the new address, including the server service itself.
			Clients.All.ChangeServerAddress( address );
		}

		public void RestartService(string machineName)
		{
			var (exist, connectionId) = _connectionIdToClientStore.TryGetConnectionIdByName( machineName );

			if( exist )
			{
				Clients.Client( connectionId ).RestartService();
			}
			else
			{
				// An unknown name is reported back at once as a failed restart, using the same
				// call that clients use to confirm success.
				Clients.Caller.NotifyRestartService( false, machineName );
			}
		}

		public void RestartAllServices()
		{
			// Unlike RestartService, this gives no failure reply for machines that are not
			// connected.
			Clients.All.RestartService();
		}

		public void NotifyRestartService( bool success )
		{
			var (exist, machineName) = _connectionIdToClientStore.TryGetMachineNameById( Context.ConnectionId );

			// A result from a connection with no registered machine name is dropped, because there
			// would be no name to attach to it.
			if( exist )
			{
				var serverConnectionId = _connectionIdToClientStore.GetServerSvcConnectionId( );

				Clients.Client( serverConnectionId ).NotifyRestartService( success , machineName );
			}
		}

		#endregion


		#endregion
	}
}
