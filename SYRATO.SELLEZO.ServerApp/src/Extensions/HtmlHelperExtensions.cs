using System;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Extensions
{
    public static class HtmlHelperExtensions
    {
        /// <summary>
        /// "active" when the current page is the given action of the given controller (for the
        /// menu), else an empty string.
        /// </summary>
        public static string IsActive(this HtmlHelper html, string action, string controller)
        {
            var routeData = html.ViewContext.RouteData;
            var currentAction = routeData.GetRequiredString("action");
            var currentController = routeData.GetRequiredString("controller");

            return string.Equals(action, currentAction, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(controller, currentController, StringComparison.OrdinalIgnoreCase)
                ? "active"
                : string.Empty;
        }
    }
}
