/*
 * Declares the handler signature for events raised when a message is received.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventArgs args);
}
