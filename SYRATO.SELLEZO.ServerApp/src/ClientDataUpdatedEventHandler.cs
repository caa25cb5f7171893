/*
 * Declares the handler signature for events raised when client data is updated.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void ClientDataUpdatedEventHandler(object sender, ClientDataUpdatedEventArgs args);
}
