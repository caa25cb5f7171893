using System;
using System.ServiceModel;
using System.Web.Mvc;
using Common.Logging;
using SYRATO.SELLEZO.ServerApp_.Extensions;

namespace SYRATO.SELLEZO.ServerApp_.Models
{
    /// <summary>
    /// Runs a controller action and turns an exception into the JSON error answer the pages show
    /// ({Success:false, ErrorMessage}).
    /// </summary>
    public static class SharedControllerMethods
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SharedControllerMethods));

        public static T TryExecute<T>(Func<T> action) where T : ActionResult
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                Log.Error(m => m(e.Message), e);
                return (T)(ActionResult)new JsonResult
                {
                    Data = JsonResponseFactory.ErrorResponse(GetMessage(e)),
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
        }

        public static JsonResult TryExecuteFinally(Func<JsonResult> action, Action finallyAction)
        {
            try
            {
                return TryExecute(action);
            }
            finally
            {
                finallyAction();
            }
        }

        private static string GetMessage(Exception e)
        {
            if (e is FaultException)
                return e.Message;
            if (e is CommunicationException || e is TimeoutException)
                return "SELLEZO Dienst nicht erreichbar";
            return e.Message;
        }
    }
}
