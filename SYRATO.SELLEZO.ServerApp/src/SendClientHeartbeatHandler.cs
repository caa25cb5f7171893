/*
 * Declares the handler signature for events that ask for a client heartbeat to be sent.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void SendClientHeartbeatHandler(object sender, SendClientHeartbeatEventArgs args);
}
