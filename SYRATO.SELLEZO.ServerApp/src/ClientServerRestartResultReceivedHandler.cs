/*
 * Declares the handler signature for events that carry a client server restart result.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void ClientServerRestartResultReceivedEventHandler(object sender, ClientServerRestartResultEventArgs args);
}
