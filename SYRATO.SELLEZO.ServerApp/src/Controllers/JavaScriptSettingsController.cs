/*
 * Renders a partial view from a single Index action, tagged with ExternalJavaScriptFile and served
 * under NoCache.
 */
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Models;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    [NoCache]
    public class JavaScriptSettingsController : SyratoBaseController
    {
        [ExternalJavaScriptFile]
        // GET: JavaScriptSettings
        public ActionResult Index()
        {
            return PartialView();
        }
    }
}
