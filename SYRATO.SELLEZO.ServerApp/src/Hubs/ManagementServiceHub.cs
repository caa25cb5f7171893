using Microsoft.AspNet.SignalR;

namespace SYRATO.SELLEZO.ServerApp_.Hubs
{
    /// <summary>
    /// Pushes the ServerService's notifications (ServerEventBroker) and the results of long
    /// running database jobs (ConnectionsController) to the signed-in browsers. The browser only
    /// listens; it calls nothing on the hub.
    /// </summary>
    [Authorize]
    public class ManagementServiceHub : Hub
    {
    }
}
