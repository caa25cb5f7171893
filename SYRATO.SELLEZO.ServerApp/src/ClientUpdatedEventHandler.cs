/*
 * Declares the handler signature for events raised when a client is updated.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void ClientUpdatedEventHandler(object sender, ClientUpdatedEventArgs args);
}
