/*
 * Declares the handler signature for events that deliver a client's user sessions.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void ClientUserSessionsReceivedEventHandler(object sender, ClientUserSessionsReceivedEventArgs args);
}
