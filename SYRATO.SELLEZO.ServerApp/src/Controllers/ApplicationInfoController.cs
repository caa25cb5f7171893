/*
 * Serves an authorized page showing the OsaSellezo identifiers and the application settings. Both
 * are fetched from the server service and bundled into one view model for the view.
 */
using System.Web.Mvc;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
	[NoCache]
	[Authorize]
	public class ApplicationInfoController : SyratoBaseController
	{
		private readonly IServerAppToServerSvc _serverAppToServerSvc;

		public ApplicationInfoController(IServerAppToServerSvc serverAppToServerSvc)
		{
			_serverAppToServerSvc = serverAppToServerSvc;
		}

		/// <summary>
		/// Both values are fetched anew on every request, and the controller keeps no copy between
		/// requests, so the page shows the service's current answers.
		/// </summary>
		public ActionResult Index()
		{
			var viewModel = new ApplicationInfoViewModel
			{
				OsaSellezoDto = _serverAppToServerSvc.GetOsaSellezoIds(),
				AppSettings = _serverAppToServerSvc.GetAppSettings(),
			};

			return View(viewModel);
		}
	}

	public class ApplicationInfoViewModel
	{
		public OsaSellezoDto OsaSellezoDto { get; set; }
		public System.Collections.Generic.Dictionary<string, string> AppSettings { get; set; }
	}
}
