/*
 * Serves the license administration pages: one view action plus POST actions that answer with JSON
 * built by JsonResponseFactory, each run inside SharedControllerMethods.TryExecute. License data,
 * assignments and registration come from the injected license service client. Product groups,
 * users, OSA registration updates and restriction settings come from the server service. Active
 * users for the Tcs condition type come from the stamp service. Most POST actions parse their
 * string arguments first, return an error response with a German message for the first value that
 * fails, and only then call a service. Each license is tagged Tcs or Vcs by looking up its product
 * id in a fixed list, and that tag later picks the service call that GetConcurrentUsers uses.
 */
namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using System.Linq;
	using System.Web.Mvc;
	using Attributes;
	using Common.Logging;
	using CommonExtensions;
	using Extensions;
	using Helper;
	using SYRATO.LicensingContracts_;
	using SYRATO.SELLEZO.OperationContracts_.Server;
	using SYRATO.SELLEZO.SharedContracts_.DataContracts;
	using SYRATO.SELLEZO.TcsServiceClient.ServiceContracts;
	using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;
	using Models;
	using ViewModels;

	/// <summary>
	/// Authorize makes MVC turn away unauthenticated requests for every action below. The
	/// controller keeps no per-request state of its own, so each action works only through the
	/// three injected services.
	/// </summary>
	[NoCache]
	[Authorize]
	public class LicensingController : SyratoBaseController
	{
		/// <summary>
		/// Source of license infos, user and product assignments, registration and the license
		/// download; most actions call it.
		/// </summary>
		private readonly ILicenseService _licenseServiceClient;
		/// <summary>
		/// Provides product groups, users, the OSA registration update and the concurrent
		/// restriction settings.
		/// </summary>
		private readonly IServerAppToServerSvc _serverAppToServerSvc;
		/// <summary>
		/// Only GetActiveTcsUsers writes to this log, when the stamp service call or the decryption
		/// fails.
		/// </summary>
		private readonly ILog _log = LogManager.GetLogger<LicensingController>();
		/// <summary>
		/// Called only when GetConcurrentUsers handles the Tcs condition type.
		/// </summary>
		private readonly IStampService _stampService;

		/// <summary>
		/// Product ids that GetConditionType tags as Tcs; every other id is tagged Vcs. Adding an
		/// id here changes which service call GetConcurrentUsers makes for that product.
		/// </summary>
		private readonly int[] _tcsLicenses = new[]
		                                      {
			                                      156000,
			                                      156001,
			                                      156002,
			                                      156015,
			                                      156030,
			                                      156050,
			                                      156051,
			                                      178000
		                                      };

		/// <summary>
		/// The services are stored as given with no null checks, so a missing one only fails when
		/// an action first calls it.
		/// </summary>
		public LicensingController(ILicenseService licenseServiceClient,
								   IServerAppToServerSvc serverAppToServerSvc,
								   IStampService stampService)
		{
			_licenseServiceClient = licenseServiceClient;
			_serverAppToServerSvc = serverAppToServerSvc;
			_stampService = stampService;
		}

		/// <summary>
		/// Builds the group list for the view. The extra unassigned group is appended after the
		/// service's groups, so it is the last entry even when it holds no ids.
		/// </summary>
		public ActionResult Index()
		{
			// ToList gives a mutable list, which the Add below needs.
			var licenseGroups = _serverAppToServerSvc.GetLicenseProductGroups().ToList();
			var licenses = _licenseServiceClient.GetLicenseInfos().ToArray();

			// licenses without group!
			var licensesForGroups = licenseGroups.SelectMany(x => x.Licenses);
			// Uses the product id itself as the key on both sides, matching the ids of all known
			// licenses against every id already listed in some group. The result selector keeps
			// the id from the license side.
			var licensesWithoutGroup = licenses.Select(x => x.ProductId).OuterExcludingJoin(licensesForGroups, all => all, withGroup => withGroup, (all, withGroup) => all);

			// add extra group for missing allocation of license products
			licenseGroups.Add(new LicenseProductGroup() {Name = "Ohne Zuteilung", Licenses = licensesWithoutGroup});

			return View(licenseGroups);
		}

		/// <summary>
		/// Registers the posted OSA with the license service and reports success to the client for
		/// every status shown here.
		/// </summary>
		[HttpPost]
		[ValidateAntiForgeryToken]
		public JsonResult RegisterNewOsa(OsaRegistration osaRegistration)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          // The status from the service only decides which
				                                          // return statement runs; the response body is the
				                                          // same for each case.
				                                          var result = _licenseServiceClient.RegisterOsa(osaRegistration);
				                                          switch (result)
				                                          {
					                                          case RegistrationStatus.Registred:
					                                          {
						                                          return Json(JsonResponseFactory.SuccessResponse(false));
					                                          }
					                                          case RegistrationStatus.Updated:
					                                          {
						                                          // Updated leaves the switch and reaches the final
						                                          // return, as does any status not named in a case.
						                                          break;
					                                          }
					                                          case RegistrationStatus.AlreadyExisting:
					                                          {
						                                          return Json(JsonResponseFactory.SuccessResponse(false));
					                                          }
				                                          }

				                                          return Json(JsonResponseFactory.SuccessResponse(false));
			                                          });
		}

		/// <summary>
		/// Feeds a tree control: each license becomes a leaf node with a key icon, its product name
		/// as text, and the extra fields the client reads when a node is selected.
		/// </summary>
		[HttpPost]
		public ActionResult GetLicensesTreeView()
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          var licenseInfos = _licenseServiceClient.GetLicenseInfos().ToArray();
				                                          // An empty license list is reported as an error with
				                                          // a message, not as an empty tree.
				                                          if (licenseInfos.Length == 0)
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Es stehen keine Lizenzen zur Verfügung."));
				                                          }

				                                          // The plugins entry shows assigned against total;
				                                          // for example, 3 assigned out of 10 licensed gives
				                                          // "3 / 10". ConditionType comes from
				                                          // GetConditionType through MapToConcurrentLicense.
				                                          var licensesForTree = MapToConcurrentLicense(licenseInfos)
				                                                                .Select(l => new
				                                                                             {
					                                                                             icon = "mdi mdi-key",
					                                                                             text = l.ProductName,
					                                                                             leaf = true,
					                                                                             plugins = new[]
					                                                                                       {
						                                                                                       string.Format("{0} / {1}", l.AssignedCount, l.LicenseCount)
					                                                                                       },
					                                                                             LicenseId = l.ProductId,
					                                                                             Kind = l.KindOfLicense,
					                                                                             Count = l.LicenseCount,
					                                                                             Start = l.TimeRangeStart,
					                                                                             End = l.TimeRangeEnd,
					                                                                             AssignedCount = l.AssignedCount,
						                                                                         ConditionType = l.ConditionType,
						                                                                         Note = l.LicenseNote
				                                                                             }).ToArray();

				                                          return Json(JsonResponseFactory.SuccessResponse(licensesForTree));
			                                          });
		}

		/// <summary>
		/// Copies each DTO field by field into a ConcurrentProductLicenseInfo and adds the
		/// condition type derived from the product id. ToArray builds the objects once. GetLicenses
		/// can then add group names to them in its loop and later read those same instances for the
		/// grid rows. A lazy sequence would build fresh objects on each enumeration and lose the
		/// added names.
		/// </summary>
		private IReadOnlyList<ConcurrentProductLicenseInfo> MapToConcurrentLicense(IReadOnlyList<ProductLicenseInfoDto> licenseInfos)
		{
			return licenseInfos.Select(x => new ConcurrentProductLicenseInfo
			                                {
				                                ProductName = x.ProductName,
				                                ProductId = x.ProductId,
				                                AssignedCount = x.AssignedCount,
				                                Id = x.Id,
				                                KindOfLicense = x.KindOfLicense,
				                                LicenseCount = x.LicenseCount,
				                                LicenseNote = x.LicenseNote,
				                                LicensePackageId = x.LicensePackageId,
				                                TimeRangeEnd = x.TimeRangeEnd,
				                                TimeRangeStart = x.TimeRangeStart,
				                                ConditionType = GetConditionType(x.ProductId)
			                                })
			                   .ToArray();
		}

		/// <summary>
		/// A linear lookup over the ids in _tcsLicenses. 156015 gives Tcs, while 156003, or any id
		/// not in the array including 0 or a negative id, gives Vcs.
		/// </summary>
		private ConditionTypeForLicense GetConditionType(int licenseId)
		{
			return _tcsLicenses.Contains(licenseId)
				       ? ConditionTypeForLicense.Tcs
				       : ConditionTypeForLicense.Vcs;
		}

		/// <summary>
		/// Returns grid rows for all licenses, each carrying the names of the product groups that
		/// list its product id.
		/// </summary>
		[HttpPost]
		public JsonResult GetLicenses()
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          var licenseInfos = _licenseServiceClient.GetLicenseInfos().ToArray();
				                                          // Same empty-list error as GetLicensesTreeView,
				                                          // checked before any group lookup.
				                                          if (licenseInfos.Length == 0)
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Es stehen keine Lizenzen zur Verfügung."));
				                                          }

				                                          // grid should display type!
				                                          var licenses = MapToConcurrentLicense(licenseInfos);
														  var licenseProductGroups = _serverAppToServerSvc.GetLicenseProductGroups();

														  // For each license, every group whose Licenses
														  // contains the product id adds its name, in group
														  // order. A product listed in two groups gets both
														  // names, and a group name that occurs twice is added
														  // twice. The work grows with licenses times groups.
														  foreach (var license in licenses)
														  {
															  foreach (var group in licenseProductGroups)
															  {
																  if (group.Licenses.Contains(license.ProductId))
																  {
																	  license.LicenseProductGroups.Add(group.Name);
																  }
															  }

															  // Licenses found in no group get the same "Ohne
															  // Zuteilung" label that Index uses for its extra
															  // group, so the two strings must stay identical.
															  if (license.LicenseProductGroups.Count == 0)
															  {
																  license.LicenseProductGroups.Add("Ohne Zuteilung");
															  }
														  }

				                                          var licensesForGrid = licenses
				                                                                .Select(l => new
				                                                                             {
					                                                                             ProductName = l.ProductName,
					                                                                             ProductId = l.ProductId,
					                                                                             Kind = l.KindOfLicense,
					                                                                             Count = l.LicenseCount,
					                                                                             Start = l.TimeRangeStart,
					                                                                             End = l.TimeRangeEnd,
					                                                                             AssignedCount = l.AssignedCount,
					                                                                             ConditionType = l.ConditionType,
					                                                                             Note = l.LicenseNote,
																								 Groups = l.LicenseProductGroups
				                                                                             }).ToArray();

				                                          return Json(JsonResponseFactory.SuccessResponse(licensesForGrid));
			                                          });
		}

		/// <summary>
		/// Lists every user together with their assignment for the given product, with LicenseId
		/// null when the user holds none.
		/// </summary>
		[HttpPost]
		public JsonResult GetProductLicenseAssignment(string productId)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int p;
				                                          // A non-numeric productId is rejected before either
				                                          // service is called.
				                                          if (!int.TryParse(productId, out p))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden."));
				                                          }

				                                          var productLicenseInfoWithAssignmentDto = _licenseServiceClient.GetProductLicenseInfoWithAssignments(p);
				                                          var users = _serverAppToServerSvc.GetUsers().ToArray();

				                                          // GroupJoin followed by DefaultIfEmpty forms a left
				                                          // outer join on user id. Each user appears at least
				                                          // once, and a user with two assignment rows appears
				                                          // twice. For users A and B where only B has a row, A
				                                          // yields LicenseId null and B yields the product id.
				                                          // Assignment rows whose user id matches no user are
				                                          // dropped, and the null-conditional access covers
				                                          // the null default produced for A.
				                                          var assignments = users
					                                          .GroupJoin(productLicenseInfoWithAssignmentDto.ProductLicenseAssignment, u => u.Id, a => a.UserId, (u, a) => new {u, a = a.DefaultIfEmpty()})
					                                          .SelectMany(ua =>
					                                                      ua.a.Select(a => new {ua.u, Assignment = a}))
					                                          .Select(ua => new
					                                                        {
						                                                        Salutation = ua.u.Salutation,
						                                                        LastName = ua.u.LastName,
						                                                        PreName = ua.u.PreName,
						                                                        UserId = ua.u.Id,
						                                                        LicenseId = ua.Assignment?.ProductId
					                                                        })
					                                          .ToArray();

				                                          return Json(JsonResponseFactory.SuccessResponse(assignments));
			                                          });
		}

		/// <summary>
		/// Lists the concurrent licenses, each paired with the given user's assignment if one
		/// exists.
		/// </summary>
		[HttpPost]
		public JsonResult GetUserLicenseAssignment(string userId)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          Guid u;
				                                          if (!Guid.TryParse(userId, out u))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die UserId konnte nicht konvertiert werden."));
				                                          }

				                                          // Only licenses whose KindOfLicense is Concurrent
				                                          // are listed, so assignments the user holds for
				                                          // other kinds do not appear.
				                                          var licenseInfos = _licenseServiceClient.GetLicenseInfos().Where(x => x.KindOfLicense == KindOfLicense.Concurrent).ToArray();
				                                          var userAssignments = _licenseServiceClient.GetUserLicenseAssignments(u).ToArray();

				                                          // Left outer join on product id, as in
				                                          // GetProductLicenseAssignment: UserId is null for a
				                                          // product the user does not hold. LicenseCount and
				                                          // AssignedCount are the license's overall totals,
				                                          // not counts for this user.
				                                          var assignments = licenseInfos
					                                          .GroupJoin(userAssignments, l => l.ProductId, a => a.ProductId, (l, a) => new {l, a = a.DefaultIfEmpty()})
					                                          .SelectMany(la =>
					                                                      la.a.Select(a => new {la.l, Assignment = a}))
					                                          .Select(la => new
					                                                        {
						                                                        ProductName = la.l.ProductName,
						                                                        ProductId = la.l.ProductId,
						                                                        UserId = la.Assignment?.UserId,
						                                                        LicenseCount = la.l.LicenseCount,
						                                                        AssignedCount = la.l.AssignedCount
					                                                        })
					                                          .ToArray();

				                                          return Json(JsonResponseFactory.SuccessResponse(assignments));
			                                          });
		}

		/// <summary>
		/// Parses productId before userId, so when both are invalid only the product id error comes
		/// back. RemoveLicenseAssignment runs only when both parse.
		/// </summary>
		[HttpPost]
		public JsonResult RemoveLicenseAssignment(string productId, string userId)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int p;
				                                          if (!int.TryParse(productId, out p))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden."));
				                                          }

				                                          Guid u;
				                                          if (!Guid.TryParse(userId, out u))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die UserId konnte nicht konvertiert werden."));
				                                          }

				                                          _licenseServiceClient.RemoveLicenseAssignment(p, u);

				                                          return Json(JsonResponseFactory.SuccessResponse());
			                                          });
		}

		/// <summary>
		/// Same parsing order and error messages as RemoveLicenseAssignment. The success response
		/// carries no payload.
		/// </summary>
		[HttpPost]
		public JsonResult AssignLicense(string productId, string userId)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int p;
				                                          if (!int.TryParse(productId, out p))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden."));
				                                          }

				                                          Guid u;
				                                          if (!Guid.TryParse(userId, out u))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die UserId konnte nicht konvertiert werden."));
				                                          }

				                                          _licenseServiceClient.AssignLicense(p, u);

				                                          return Json(JsonResponseFactory.SuccessResponse());
			                                          });
		}

		/// <summary>
		/// Creates a new VCS guid first, then registers, then reads the registration back and
		/// passes its OsaId and Description to the server service. The server side therefore
		/// receives the registration as read after the first two calls. The client gets the result
		/// of RegisterSellezoLicenseServer, not the registration that was read afterwards.
		/// </summary>
		[HttpPost]
		public JsonResult UpdateOsaId()
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          _licenseServiceClient.CreateVcsGuid();
				                                          var resultRegisterOsa = _licenseServiceClient.RegisterSellezoLicenseServer();
				                                          var osaDetail = _licenseServiceClient.GetRegistration();
				                                          _serverAppToServerSvc.UpdateOsaRegistration(new OsaRegistration()
				                                                                                      {
					                                                                                      Osa = osaDetail.OsaId,
					                                                                                      Name = osaDetail.Description
				                                                                                      });
				                                          return Json(JsonResponseFactory.SuccessResponse(resultRegisterOsa));
			                                          });
		}

		/// <summary>
		/// Looks up the company description in the database given by the posted connection data.
		/// </summary>
		[HttpPost]
		[ValidateAntiForgeryToken]
		public JsonResult GetVcsCompanyDescription(ConnectionInfoViewModel connectionInfo)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          var connectionString = GetConnectionString(connectionInfo);
				                                          var result = _serverAppToServerSvc.GetVcsCompanyDescription(connectionString);
				                                          // An empty OsaId is replaced by a new random Guid
				                                          // only in the returned object. Nothing here stores
				                                          // it, so two calls against a database without an OSA
				                                          // id return two different ids.
				                                          if (result.OsaId == Guid.Empty)
				                                          {
					                                          result.OsaId = Guid.NewGuid();
				                                          }

				                                          return Json(JsonResponseFactory.SuccessResponse(result));
			                                          });
		}

		/// <summary>
		/// Builds a SQL Server connection string with SqlConnectionStringBuilder, which quotes
		/// values where needed. A null database or user name becomes an empty string, while Server
		/// is passed through as sent.
		/// </summary>
		private static string GetConnectionString(ConnectionInfoViewModel connectionInfo)
		{
			var builder = new SqlConnectionStringBuilder()
			              {
				              DataSource = connectionInfo.Server,
				              InitialCatalog = connectionInfo.Database ?? string.Empty,
				              IntegratedSecurity = connectionInfo.IsWinAuth,
				              UserID = connectionInfo.Username ?? string.Empty,
				              // As on the connections page itself: no password sent keeps the one stored under the connection's name.
				              Password = ConnectionsController.SentOrStoredPassword(connectionInfo)
			              };
			return builder.ConnectionString;
		}

		/// <summary>
		/// Same steps as UpdateOsaId, but without creating a new VCS guid first.
		/// </summary>
		[HttpPost]
		public JsonResult RegisterSellezoLicenseServer()
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          var result = _licenseServiceClient.RegisterSellezoLicenseServer();
				                                          var registration = _licenseServiceClient.GetRegistration();
				                                          _serverAppToServerSvc.UpdateOsaRegistration(new OsaRegistration()
				                                                                                      {
					                                                                                      Osa = registration.OsaId,
					                                                                                      Name = registration.Description
				                                                                                      });
				                                          return Json(JsonResponseFactory.SuccessResponse(result));
			                                          });
		}

		/// <summary>
		/// Starts the license download in the service and answers with a success response without
		/// payload.
		/// </summary>
		[HttpPost]
		public ActionResult DownloadLicenses()
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          _licenseServiceClient.DownloadLicenses();
				                                          return Json(JsonResponseFactory.SuccessResponse());
			                                          });
		}

		/// <summary>
		/// Returns the result of the OLS connection test unchanged inside a success response.
		/// </summary>
		[HttpPost]
		public JsonResult TestOlsConnection()
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          var result = _licenseServiceClient.TestOlsConnection();
				                                          return Json(JsonResponseFactory.SuccessResponse(result));
			                                          });
		}

		/// <summary>
		/// Lists the users configured for a concurrent license. The condition type sent by the
		/// client, not the one GetConditionType would compute, chooses the source.
		/// </summary>
		[HttpPost]
		public JsonResult GetConcurrentUsers(string productId, string conditionType)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int pId;
				                                          if (!int.TryParse(productId, out pId))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden."));
				                                          }

				                                          ConditionTypeForLicense type;
				                                          // The case-insensitive parse accepts "tcs" as well
				                                          // as "Tcs". Like any Enum.TryParse, it also accepts
				                                          // a numeric string, and a number that matches no
				                                          // named member goes to the default branch below.
				                                          if (!Enum.TryParse(conditionType, true, out type))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Der ConditionType konnte nicht konvertiert werden."));
				                                          }

				                                          // Every branch of the switch replaces this empty
				                                          // list.
				                                          var users = new List<UserRestrictionForConfiguration>();
				                                          switch (type)
				                                          {
					                                          case ConditionTypeForLicense.Vcs:
						                                          users = _serverAppToServerSvc.GetConcurrentUsersVcs(pId);
						                                          break;
					                                          case ConditionTypeForLicense.Tcs:
						                                          // Active stamp service users are passed along. If
						                                          // fetching them fails, GetActiveTcsUsers hands over
						                                          // an empty list instead of an exception.
						                                          users = _serverAppToServerSvc.GetConcurrentUsersTcs(pId, GetActiveTcsUsers().ToList());
						                                          break;
					                                          // Any parsed value other than Vcs or Tcs, including
					                                          // an undefined numeric value, is treated as free
					                                          // entry.
					                                          default:
						                                          users = _serverAppToServerSvc.GetConcurrentUsersFreeEntry(pId);
						                                          break;
				                                          }

				                                          return Json(JsonResponseFactory.SuccessResponse(users.ToArray()));
			                                          });
		}

		/// <summary>
		/// Returns active stamp service accounts with decrypted login names. An exception from the
		/// export or from decryption is logged as a warning and turned into an empty array instead
		/// of being passed on.
		/// </summary>
		private IEnumerable<TcsUserDto> GetActiveTcsUsers()
		{
			try
			{
				var users = _stampService.ExportActiveUserAccounts();
				// Decryption has to stay inside the try. DecryptTcsLoginNames materialises its
				// result with ToArray, so decryption errors surface here and not later when the
				// caller enumerates.
				return DecryptTcsLoginNames(users);
			}
			catch (Exception e)
			{
				_log.Warn(m => m("Fehler beim Kommunizieren mit dem TCS-Stempeldienst. {0}", e.Message), e);
			}

			return new TcsUserDto[0];
		}

		/// <summary>
		/// Replaces each Name with its decrypted value and returns the items as an array. ToArray
		/// does the work at once, so each name is decrypted exactly once rather than on every
		/// enumeration.
		/// </summary>
		private IReadOnlyList<TcsUserDto> DecryptTcsLoginNames(IEnumerable<TcsUserDto> users)
		{
			return users.Select(x =>
			                    {
				                    var decrypted = BusinessFrameworkDecryption.Decrypt(x.Name);
				                    x.Name = decrypted;
				                    return x;
			                    }).ToArray();
		}

		/// <summary>
		/// Reads whether concurrent use of the product is restricted and returns that value
		/// unchanged.
		/// </summary>
		[HttpPost]
		public JsonResult GetConcurrentRestrictionOption(string productId)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int pId;
				                                          if (!int.TryParse(productId, out pId))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden.")
					                                          );
				                                          }

				                                          var restricted = _serverAppToServerSvc.GetConcurrentRestrictionOption(pId);
				                                          return Json(JsonResponseFactory.SuccessResponse(restricted));
			                                          });
		}

		/// <summary>
		/// Stores the restricted flag for a product, but only after both arguments parse.
		/// </summary>
		[HttpPost]
		public JsonResult SaveConcurrentRestrictionOption(string productId, string restricted)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int pId;
				                                          if (!int.TryParse(productId, out pId))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden."));
				                                          }

				                                          bool isRestricted;
				                                          // bool.TryParse accepts "true" or "false" in any
				                                          // letter case with surrounding whitespace. "1", "0"
				                                          // or an empty value are reported as errors.
				                                          if (!bool.TryParse(restricted, out isRestricted))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die Option Restricted konnte nicht konvertiert werden."));
				                                          }

				                                          _serverAppToServerSvc.SaveConcurrentRestrictionOption(pId, isRestricted);
				                                          return Json(JsonResponseFactory.SuccessResponse());
			                                          });
		}

		/// <summary>
		/// Checks productId, userActive and restricted in that order and returns the first error.
		/// condition is not parsed: it goes to the server service as sent and may be null.
		/// </summary>
		[HttpPost]
		public JsonResult SaveConcurrentUserRestriction(string productId, string condition, string userActive, string restricted)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int pId;
				                                          if (!int.TryParse(productId, out pId))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden.")
					                                          );
				                                          }

				                                          bool isActive;
				                                          if (!bool.TryParse(userActive, out isActive))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die Option UserActive konnte nicht konvertiert werden.")
					                                          );
				                                          }

				                                          bool isRestricted;
				                                          if (!bool.TryParse(restricted, out isRestricted))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die Option Restricted konnte nicht konvertiert werden.")
					                                          );
				                                          }

				                                          _serverAppToServerSvc.SaveConcurrentUserRestriction(pId, condition, isActive, isRestricted);
				                                          return Json(JsonResponseFactory.SuccessResponse());
			                                          });
		}

		/// <summary>
		/// Asks the server service to apply the user restrictions of the given product to its
		/// product group. Only the product id is checked here.
		/// </summary>
		[HttpPost]
		public JsonResult ApplyUserRestrictionsForProductGroup(string productId)
		{
			return SharedControllerMethods.TryExecute(() =>
			                                          {
				                                          int pId;
				                                          if (!int.TryParse(productId, out pId))
				                                          {
					                                          return Json(JsonResponseFactory.ErrorResponse("Die ProductId konnte nicht konvertiert werden.")
					                                          );
				                                          }

				                                          _serverAppToServerSvc.ApplyLicenseRestrictionsForProductGroup(pId);
				                                          return Json(JsonResponseFactory.SuccessResponse());
			                                          });
		}
	}
}
