using System;
using System.Linq;
using System.Web.Mvc;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// Saves an acceptance protocol: the tests run on the page (Scripts/acceptanceProtocol.js)
    /// with their descriptions, split into successful and failed ones.
    /// </summary>
    [NoCache]
    [Authorize]
    public class AcceptanceProtocolController : SyratoBaseController
    {
        private readonly IServerAppToServerSvc _serverAppToServerSvc;

        public AcceptanceProtocolController(IServerAppToServerSvc serverAppToServerSvc)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
        }

        [HttpPost]
        public JsonResult SaveAcceptanceProtocol(string description, string[] successful, string[] failed)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                if (string.IsNullOrWhiteSpace(description))
                {
                    return Json(JsonResponseFactory.ErrorResponse("Bitte eine Beschreibung für das Abnahmeprotokoll angeben."));
                }

                _serverAppToServerSvc.SaveAcceptanceProtocol(new AcceptanceProtocol
                {
                    Id = Guid.NewGuid(),
                    Created = DateTime.Now,
                    Description = description,
                    osaSellezoIds = _serverAppToServerSvc.GetOsaSellezoIds(),
                    SuccessfulAcceptanceProtocols = (successful ?? new string[0])
                        .Select(x => new SuccessfulAcceptanceProtocol { Id = Guid.NewGuid(), TestDescription = x }).ToList(),
                    FailedAcceptanceProtocols = (failed ?? new string[0])
                        .Select(x => new FailedAcceptanceProtocol { Id = Guid.NewGuid(), TestDescription = x }).ToList()
                });

                return Json(JsonResponseFactory.SuccessResponse());
            });
        }
    }
}
