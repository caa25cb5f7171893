/*
 * Adds two MVC filters that run on every action: the project's global action filter, then
 * HandleErrorAttribute for unhandled exceptions.
 */
using System.Web.Mvc;
using SYRATO.SELLEZO.ServerApp_.Attributes;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new GlobalActionFilterAttribute());
            filters.Add(new HandleErrorAttribute());
        }
    }
}
