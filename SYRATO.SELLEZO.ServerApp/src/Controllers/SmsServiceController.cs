using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web.Mvc;
using Common.Logging;
using System.Web.Script.Serialization;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Models;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// The SMS panel of the contact page (Service/smsService.js): usage statistics, logs, the
    /// customer's registration and the blacklist, read from the SMS gateway whose address and
    /// function key the ConfigReader gives. Each action is one call of the gateway's function
    /// of the same name ({base}api/{function}?code={key}); its JSON answer is passed on.
    /// </summary>
    [NoCache]
    [Authorize]
    public class SmsServiceController : SyratoBaseController
    {
        private readonly IConfigReader _configReader;
        private readonly ILog _log = LogManager.GetLogger<SmsServiceController>();

        public SmsServiceController(IConfigReader configReader)
        {
            _configReader = configReader;
        }

        [HttpPost]
        public JsonResult GetUsageStatistics(string osaId) => CallGateway("GetUsageStatistics", "osaId", osaId);

        [HttpPost]
        public JsonResult GetLogs(string osaId) => CallGateway("GetLogs", "osaId", osaId);

        [HttpPost]
        public JsonResult GetRegistrationById(string osaId) => CallGateway("GetRegistrationById", "osaId", osaId);

        [HttpPost]
        public JsonResult GetTotalSmsByOsaId(string osaId) => CallGateway("GetTotalSmsByOsaId", "osaId", osaId);

        [HttpPost]
        public JsonResult AddToBlackList(string recipient) => CallGateway("AddToBlackList", "recipient", recipient);

        private JsonResult CallGateway(string function, string parameterName, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return Json(JsonResponseFactory.ErrorResponse("Für den SMS-Dienst fehlt die Angabe " + parameterName + "."));
            }

            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    var address = new Uri(new Uri(_configReader.SmsGatewayApiBaseUrl), "api/" + function + "?code=" + Uri.EscapeDataString(_configReader.SmsGatewayApiFunctionKey));
                    var answer = client.UploadValues(address, new NameValueCollection { { parameterName, value } });
                    return Json(JsonResponseFactory.SuccessResponse(new JavaScriptSerializer().DeserializeObject(Encoding.UTF8.GetString(answer))));
                }
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Der SMS-Dienst ist nicht erreichbar ({0}): {1}", function, e.Message), e);
                return Json(JsonResponseFactory.ErrorResponse("Der SMS-Dienst ist nicht erreichbar."));
            }
        }
    }
}
