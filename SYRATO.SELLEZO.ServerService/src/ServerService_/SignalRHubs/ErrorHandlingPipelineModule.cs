using System;
using Common.Logging;
using Microsoft.AspNet.SignalR.Hubs;

namespace SYRATO.SELLEZO.ServerService_.SignalRHubs
{
    /// <summary>
    /// Logs every error a hub method throws; the caller gets the error as before (detailed errors are on).
    /// </summary>
    public class ErrorHandlingPipelineModule : HubPipelineModule
    {
        private readonly ILog _log = LogManager.GetLogger<ErrorHandlingPipelineModule>();

        protected override void OnIncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext)
        {
            var exception = exceptionContext.Error;
            _log.Error(m => m("Fehler in {0}.{1}: {2}", invokerContext.MethodDescriptor.Hub.Name,
                invokerContext.MethodDescriptor.Name, exception?.Message), exception);

            base.OnIncomingError(exceptionContext, invokerContext);
        }
    }
}
