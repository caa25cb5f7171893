/*
 * Serves the error view to any caller, anonymous or signed in, with the NoCache attribute applied
 * to its responses.
 */
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Models;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    [NoCache]
    [AllowAnonymous]
    public class ErrorController : SyratoBaseController
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
