/*
 * Configures OWIN for SignalR by allowing cross-origin requests from any origin, routing hub calls
 * through an error-handling module and mapping hubs with detailed errors.
 */
using Owin;
using Microsoft.AspNet.SignalR;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;

namespace SYRATO.SELLEZO.ServerService_
{
    public class Startup
    {
        #region Public Methods

        public void Configuration(IAppBuilder app)
        {
            app.UseCors(Microsoft.Owin.Cors.CorsOptions.AllowAll);

            GlobalHost.HubPipeline.AddModule(new ErrorHandlingPipelineModule());

            // Null removes the WebSocket size limit, so incoming messages of any size are
            // accepted.
            GlobalHost.Configuration.MaxIncomingWebSocketMessageSize = null;

            app.MapSignalR(new HubConfiguration()
            {
                EnableDetailedErrors = true
            });
        }

        #endregion Public Methods
    }
}
