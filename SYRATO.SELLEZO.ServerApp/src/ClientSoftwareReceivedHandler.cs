/*
 * Declares the handler signature for events raised when client software information arrives.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void ClientSoftwareReceivedHandler(object sender, ClientSoftwareReceivedEventArgs args);
}
