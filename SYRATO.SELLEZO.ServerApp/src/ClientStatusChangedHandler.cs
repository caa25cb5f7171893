/*
 * Declares the handler signature for events raised when a client's status changes.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void ClientStatusChangedEventHandler(object sender, ClientStatusChangedEventArgs args);
}
