/*
 * Hosts the MVC application: the constructor wires Loupe logging and widens the TLS protocols,
 * Application_Start registers areas, filters, routes, bundles and dependency injection,
 * Application_Error logs an unhandled exception and renders the Error controller instead, and
 * Application_End closes the logging session.
 */
using Common.Logging;
using Gibraltar.Agent;
using SYRATO.SELLEZO.ServerApp_.Controllers;
using System;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class MvcApplication : HttpApplication
    {
        private readonly ILog _log;

        protected MvcApplication()
        {
            // The adapter must be set before GetLogger below, otherwise the logger would not be
            // bound to Loupe.
            Common.Logging.LogManager.Adapter = new CommonLoggingLoupeAdapter.LoupeFactoryAdapter();
            // Subscribed before the agent initializes so the listener and publisher settings in
            // Log_Initializing take effect.
            Log.Initializing += Log_Initializing;
            _log = Common.Logging.LogManager.GetLogger<MvcApplication>();
            // Bitwise OR adds TLS 1.1 and 1.2 to the protocols already enabled instead of
            // replacing them.
            ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        protected void Application_Start()
        {
            _log.Trace(m => m("Application_Start Begin"));
            try
            {
                // Makes the startup thread's culture the default for threads that have not set
                // their own culture.
                CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture;
                CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                AreaRegistration.RegisterAllAreas();
                FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
                RouteConfig.RegisterRoutes(RouteTable.Routes);
                BundleConfig.RegisterBundles(System.Web.Optimization.BundleTable.Bundles);
                SimpleInjectorConfig.RegisterComponents();
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
                // A bare throw keeps the original stack trace and lets startup fail after the
                // error is logged.
                throw;
            }
            _log.Trace(m => m("Application_Start End"));
        }

        private static void Log_Initializing(object sender, LogInitializingEventArgs e)
        {
            e.Configuration.Listener.EnableDiskPerformance = false;
            e.Configuration.Listener.EnableNetworkPerformance = false;
            e.Configuration.Listener.EnableSystemPerformance = false;
            e.Configuration.Publisher.ProductName = "SELLEZO";
            e.Configuration.Publisher.ApplicationName = "AdminSite";
            e.Configuration.Publisher.ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version;
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            HttpContext httpContext = ((MvcApplication)sender).Context;

            // A single space, not an empty string, is the fallback because HandleErrorInfo rejects
            // null or empty controller and action names.
            string currentController = " ";
            string currentAction = " ";
            RouteData currentRouteData = RouteTable.Routes.GetRouteData(new HttpContextWrapper(httpContext));

            if (currentRouteData != null)
            {
                if (!string.IsNullOrEmpty(currentRouteData.Values["controller"]?.ToString()))
                {
                    currentController = currentRouteData.Values["controller"].ToString();
                }

                if (!string.IsNullOrEmpty(currentRouteData.Values["action"]?.ToString()))
                {
                    currentAction = currentRouteData.Values["action"].ToString();
                }
            }

            var ex = Server.GetLastError();
            _log.Error(m => m(ex.Message), ex);

            var controller = new ErrorController();
            var routeData = new RouteData();
            var action = "Index";

            // Clearing the error stops ASP.NET's own error handling, and clearing the response
            // drops any output written before the failure.
            httpContext.ClearError();
            httpContext.Response.Clear();
            // An HttpException keeps its code, for example 404 for a missing page; any other
            // exception gives 500.
            httpContext.Response.StatusCode = ex is HttpException httpException2 ? httpException2.GetHttpCode() : 500;
            // Keeps IIS from replacing this body with its own error page for the status code.
            httpContext.Response.TrySkipIisCustomErrors = true;

            routeData.Values["controller"] = "Error";
            routeData.Values["action"] = action;

            // The controller is executed directly with hand-built route data, so the error page
            // does not depend on routing the failed request.
            controller.ViewData.Model = new HandleErrorInfo(ex, currentController, currentAction);
            ((IController)controller).Execute(new RequestContext(new HttpContextWrapper(httpContext), routeData));
        }

        protected void Application_End()
        {
            Log.EndSession("Application_End");
        }
    }
}
