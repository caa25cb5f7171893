/*
 * Redirects requests whose path has the application root in a different letter case to the same
 * URL with the root spelled exactly. The check runs as an MVC authentication filter, so it happens
 * before authorization and the action. When the filter sets a result, the rest of the pipeline is
 * skipped.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;

namespace SYRATO.SELLEZO.ServerApp_.Attributes
{
    public class GlobalActionFilterAttribute : IAuthenticationFilter
    {
        public void OnAuthentication(AuthenticationContext filterContext)
        {
            Uri url = filterContext.HttpContext.Request.Url;
            if (url == null)
            {
                return;
            }
            UriBuilder uriBuilder = new UriBuilder(url);
            string absolute = VirtualPathUtility.ToAbsolute("~");
            // A root of "/" can never differ in case, and a path that already begins with the
            // exact root needs no change.
            if ((absolute == "/") || (uriBuilder.Path.StartsWith(absolute)))
            {
                return;
            }
            // For example, root "/App" and path "/app/Home" give index 0, and the span "/app" is
            // replaced with "/App".
            int startIndex = uriBuilder.Path.IndexOf(absolute, StringComparison.InvariantCultureIgnoreCase);
            string oldValue = uriBuilder.Path.Substring(startIndex, absolute.Length);
            string str3 = new StringBuilder(uriBuilder.Path).Replace(oldValue, absolute, startIndex, absolute.Length).ToString();
            string redirectUrl = new UriBuilder(url) { Path = str3 }.ToString();
            HttpContext.Current.Response.AddHeader("Location", redirectUrl);
            // 0x133 is HTTP 307, a temporary redirect that keeps the request method and body.
            HttpStatusCodeResult result = new HttpStatusCodeResult(0x133);
            filterContext.Result = result;
        }

        /// <summary>
        /// Left empty, so the filter adds no challenge of its own.
        /// </summary>
        public void OnAuthenticationChallenge(AuthenticationChallengeContext filterContext)
        {
        }
    }
}
