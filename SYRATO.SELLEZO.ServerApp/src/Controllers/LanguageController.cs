/*
 * Lets an authenticated user send the language codes chosen for translation and read every
 * language with its active flag. Both calls go through the server service, and each one's JSON
 * response is produced inside TryExecute.
 */
using System.Linq;
using System.Web.Mvc;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Helper;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    [Authorize]
    public class LanguageController : SyratoBaseController
    {
        private readonly IServerAppToServerSvc _serverAppToServerSvc;

        public LanguageController(IServerAppToServerSvc serverAppToServerSvc)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
        }

        [HttpPost]
        public JsonResult AddOrUpdateLanguagesForTranslation(string[] selectedLanguages)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // A null array becomes empty, so the service is still called, with no languages,
                // and the response echoes an empty list.
                if (selectedLanguages == null)
                    selectedLanguages = new string[0];
                var selectedLanguagesForTranslation = selectedLanguages.Select(x => new LanguageForTranslation()
                {
                    LanguageCode = x
                }).ToArray();
                _serverAppToServerSvc.UpdateLanguagesForTranslation(selectedLanguagesForTranslation);
                return Json(JsonResponseFactory.SuccessResponse(selectedLanguages));
            });
        }

        [HttpPost]
        public JsonResult GetLanguagesWithActiveFlag()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var res = _serverAppToServerSvc.GetLanguagesWithActiveFlag().ToArray();
                foreach (var entry in res)
                {
                    // The icon is re-encoded in place on the materialized array, so the changed
                    // objects are the ones serialized in the response.
                    entry.Language.SvgIcon = SvgEncoder.EndcodeSvgIcon(entry.Language.SvgIcon);
                }
                return Json(JsonResponseFactory.SuccessResponse(res));
            });
        }

        public ActionResult Index()
        {
            return View();
        }
    }
}
