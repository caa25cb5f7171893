/*
 * Builds MVC routing: .axd handler requests bypass MVC, and attribute routes are tried first. Any
 * other path falls to controller/action/id, so "/" goes to Home.Index.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapMvcAttributeRoutes();
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new {controller = "Home", action = "Index", id = UrlParameter.Optional}
            );
        }
    }
}
