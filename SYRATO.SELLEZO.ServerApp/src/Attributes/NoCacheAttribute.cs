/*
 * Stops browsers and proxies from caching the response of the marked action or controller. Before
 * the result runs, it sets an expiry date in the past, forces revalidation by all caches, and
 * sends the no-cache and no-store directives.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class NoCacheAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            filterContext.HttpContext.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
            // False means a client's own cache rules can still make it revalidate, rather than
            // trusting the past expiry date.
            filterContext.HttpContext.Response.Cache.SetValidUntilExpires(false);
            filterContext.HttpContext.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            filterContext.HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            filterContext.HttpContext.Response.Cache.SetNoStore();
            // Calls the base method after the headers are set, so anything layered on it still
            // runs.
            base.OnResultExecuting(filterContext);
        }
    }
}
