using System.Text;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Models
{
    /// <summary>
    /// Base of all controllers of the admin site. JSON answers may hold long lists (clients,
    /// protocols, logs), so they are not cut at the default length limit.
    /// </summary>
    public abstract class SyratoBaseController : Controller
    {
        protected override JsonResult Json(object data, string contentType, Encoding contentEncoding, JsonRequestBehavior behavior)
        {
            return new JsonResult
            {
                Data = data,
                ContentType = contentType,
                ContentEncoding = contentEncoding,
                JsonRequestBehavior = behavior,
                MaxJsonLength = int.MaxValue
            };
        }
    }
}
