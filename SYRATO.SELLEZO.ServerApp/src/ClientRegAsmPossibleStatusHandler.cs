/*
 * Declares the handler signature for events that report a possible client RegAsm status.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void ClientRegAsmPossibleStatusHandler(object sender, ClientRegAsmPossibleStatusEventArgs args);
}
