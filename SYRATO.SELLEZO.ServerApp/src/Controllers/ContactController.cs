/*
 * Backs the contact page and its script calls for reading and storing three email addresses:
 * general, technical and updates. Every action is marked AllowAnonymous. The page view gets the
 * same identifiers and settings as the application info page. The JSON actions hand their work to
 * the server service inside SharedControllerMethods.TryExecute.
 */
using System;
using System.Web.Mvc;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
	public class ContactController : SyratoBaseController
	{
		private readonly IServerAppToServerSvc _serverAppToServerSvc;

		public ContactController(
			IServerAppToServerSvc serverAppToServerSvc)
		{
			_serverAppToServerSvc = serverAppToServerSvc;
		}

		[AllowAnonymous]
		public ActionResult Index(string token)
		{
			var viewModel = new ContactViewModel
			{
				OsaSellezoDto = _serverAppToServerSvc.GetOsaSellezoIds(),
				AppSettings = _serverAppToServerSvc.GetAppSettings(),
			};

			return View(viewModel);
		}

		[AllowAnonymous]
		[HttpPost]
		public JsonResult SaveEmail(string email, string techEmail, string updatesEmail)
		{
			// Saving runs before transmitting, so if saving throws, the addresses are not sent.
			// The empty success response is reached only when both calls return.
			return SharedControllerMethods.TryExecute(() =>
			{
				_serverAppToServerSvc.SaveEmailAddresses(email, techEmail, updatesEmail);
				_serverAppToServerSvc.TransmitEmailAddresses(email, techEmail, updatesEmail);
				return Json(JsonResponseFactory.SuccessResponse(String.Empty));
			});
		}

		[AllowAnonymous]
		[HttpPost]
		public JsonResult GetEmail()
		{
			return SharedControllerMethods.TryExecute(() =>
			{
				var email = _serverAppToServerSvc.GetEmail();
				return Json(JsonResponseFactory.SuccessResponse(email));
			});
		}

		[AllowAnonymous]
		[HttpPost]
		public JsonResult GetTechEmail()
		{
			return SharedControllerMethods.TryExecute(() =>
			{
				var techEmail = _serverAppToServerSvc.GetTechEmail();
				return Json(JsonResponseFactory.SuccessResponse(techEmail));
			});
		}

		[AllowAnonymous]
		[HttpPost]
		public JsonResult GetUpdatesEmail()
		{
			return SharedControllerMethods.TryExecute(() =>
			{
				var updatesEmail = _serverAppToServerSvc.GetUpdatesEmail();
				return Json(JsonResponseFactory.SuccessResponse(updatesEmail));
			});
		}
	}

	public class ContactViewModel
	{
		public OsaSellezoDto OsaSellezoDto { get; set; }
		public System.Collections.Generic.Dictionary<string, string> AppSettings { get; set; }
	}
}
