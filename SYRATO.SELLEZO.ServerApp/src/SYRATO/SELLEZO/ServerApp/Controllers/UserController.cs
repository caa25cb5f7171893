/*
 * Serves the user-administration pages and their JSON endpoints: it lists, creates, imports,
 * updates and deletes application users held by the server service, and links each user to a TCS
 * stamp-service employee, a VCS employee, a JPS user and an RMA resource. Import works in two
 * steps: a Get…ImportUsers action lists TCS or VCS candidates not yet linked to any user, then the
 * matching Import… action creates the chosen ones. Resource keys go to the client as JSON strings
 * built in GetJpsUsers, GetRmaResources and MapUsers, and come back through MapUserModel, which
 * parses them. Every JSON action runs its body inside TryExecute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.Mvc;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.LicensingContracts_;
using ServiceType = SYRATO.Public.Enums.Miscellaneous.ApplicationId;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Helper;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.TcsServiceClient.ServiceContracts;
using SYRATO.TCS.StampService.SharedContracts.DataContracts;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;
using Newtonsoft.Json;
using static SYRATO.SELLEZO.ServerApp_.Models.SharedControllerMethods;
using Common.Logging;
using SYRATO.SELLEZO.ServerApp_.ViewModels;

namespace SYRATO.SELLEZO.ServerApp_.Controllers;

[NoCache]
[Authorize]
public class UserController : SyratoBaseController
{
    private readonly IServerAppToServerSvc _serverAppToServerSvc;
    private readonly ILicenseService _licenseServiceClient;
    private readonly IStampService _stampService;
    private readonly IRmaResourceManager _rmaResourceManager;
    /// <summary>
    /// Compared case-insensitively with the hex form of a TCS password hash in GetTcsImportUsers
    /// and ImportTcsUsers; a match is handled the same as a blank hash, meaning the TCS account has
    /// no usable password.
    /// </summary>
    private const string TcsPasswordHashOfEmpty = "e3b2604c7e1c53bc5e0279492dab5b69c4db59497b87ad555968de9acb236f75";
    /// <summary>
    /// Lazy, so the named-pipe factory is built only when a VCS connection-string check first needs
    /// it; Dispose reads IsValueCreated so it never builds a factory just to abort it.
    /// </summary>
    private readonly Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>> _connectionInfoServiceAdminClientChannelFactory = new(() => ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient));
    /// <summary>
    /// Shared by all actions; the messages stay in the application's German wording.
    /// </summary>
    private readonly ILog _log = LogManager.GetLogger<UserController>();

    public UserController(IServerAppToServerSvc serverAppToServerSvc, ILicenseService licenseServiceClient, IStampService stampService, IRmaResourceManager rmaResourceManager)
    {
        _serverAppToServerSvc = serverAppToServerSvc;
        _licenseServiceClient = licenseServiceClient;
        _stampService = stampService;
        _rmaResourceManager = rmaResourceManager;
    }

    /// <summary>
    /// Reading this property builds the factory on first use, so call it only where a channel is
    /// really needed.
    /// </summary>
    private ChannelFactory<IConnectionInfoServiceAdminClient> ConnectionInfoServiceAdminClientChannelFactory => _connectionInfoServiceAdminClientChannelFactory.Value;

    // The channels are not closed one by one: closing the factory at the end of the request closes them all,
    // so no session to the connection-info service stays open.
    protected override void Dispose(bool disposing)
    {
        // Abort, not Close, is used, so a faulted factory cannot throw from Dispose.
        if (disposing && _connectionInfoServiceAdminClientChannelFactory.IsValueCreated)
            _connectionInfoServiceAdminClientChannelFactory.Value.Abort();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Renders the user page; an optional user name is passed to the view only when it is not
    /// blank.
    /// </summary>
    public ActionResult Index(string user = "")
    {
        if (!string.IsNullOrWhiteSpace(user))
        {
            ViewBag.User = user;
        }


        // Only languages flagged active are offered, in the order the server service returns them.
        Language[] languages = _serverAppToServerSvc.GetLanguagesWithActiveFlag().Where(x => x.IsActive)
                                                    .Select(x => x.Language).ToArray();
        foreach (var language in languages)
        {
            // The icon is re-encoded in place on the returned Language objects before they reach
            // the view model.
            language.SvgIcon = SvgEncoder.EndcodeSvgIcon(language.SvgIcon);
        }

        var languageControllerIndexViewModel = new LanguageControllerIndexViewModel(languages);

        return View(languageControllerIndexViewModel);
    }
    public ActionResult VcsUserImport()
    {
        return View();
    }

    public ActionResult TcsUserImport()
    {
        return View();
    }

    [AllowAnonymous]
    public ActionResult UserWizard(string user = "")
    {
        if (!string.IsNullOrWhiteSpace(user))
        {
            ViewBag.User = user;
        }

        Language[] languages = _serverAppToServerSvc.GetLanguagesWithActiveFlag().Where(x => x.IsActive)
                                                    .Select(x => x.Language).ToArray();

        foreach (var language in languages)
        {
            language.SvgIcon = SvgEncoder.EndcodeSvgIcon(language.SvgIcon);
        }

        var languageControllerIndexViewModel = new LanguageControllerIndexViewModel(languages);
        var userWizardViewModel = new UserWizardViewModel();
        userWizardViewModel.LanguageControllerIndexViewModel = languageControllerIndexViewModel;
        // A null version means no TCS is installed; TcsExists then stays false.
        var tcsVersion = _serverAppToServerSvc.GetTcsVersion();
        if (tcsVersion != null) userWizardViewModel.TcsExists = true;
        var minTcsVer = new Version("2.71.2404.01");
        // A null tcsVersion compares as lower than minTcsVer, so the flag stays false; for example
        // "2.71.2404.01" or anything above sets it, and "2.70.2500.01" does not.
        if (tcsVersion >= minTcsVer) userWizardViewModel.TcsVersionAboveMinReq = true;

        return View(userWizardViewModel);
    }
    /// <summary>
    /// Returns every VCS user without filtering; throws from GetAllVcsUsers when the VCS connection
    /// string is empty.
    /// </summary>
    public JsonResult GetVcsUsers()
    {
        return TryExecute(() =>
        {
            var vcsUser = GetAllVcsUsers();
            return Json(JsonResponseFactory.SuccessResponse(vcsUser), JsonRequestBehavior.AllowGet);
        });
    }
    [HttpPost]
    public JsonResult GetVcsImportUsers()
    {
        return TryExecute(() =>
        {
            // Username is the name with spaces removed and Password is that value in lower case:
            // "Anna Berg" gives "AnnaBerg" and "annaberg".
            var VcsUsers = GetAllVcsUsers().Select(v => new UserDto
            {
                Id = Guid.NewGuid(),
                LastName = v.Name,
                VcsUserId = v.Id,
                TcsUserId = v.TcsEmployeeId,
                Username = v.Name.Replace(" ", ""),
                Password = v.Name.Replace(" ", "").ToLower(),
                Company = v.Company
            }).ToArray();

            var existingUsers = _serverAppToServerSvc.GetUsers().ToArray();

            var existingVcsUserIds = existingUsers.Select(x => x.VcsUserId).ToArray();

            // Drops VCS users whose Id is already the VcsUserId of an existing user, so a VCS user
            // is never offered twice.
            var filteredVcsUsers = VcsUsers.Where(x => !existingVcsUserIds.Contains(x.VcsUserId)).ToArray();
            try
            {
                // GetActiveTcsUsers returns an empty list on a TCS failure, so in that case every
                // TcsUserId below becomes null.
                var TcsUsers = GetActiveTcsUsers();

                // Left join on the TCS employee id: TcsUserId survives only when it belongs to an
                // active TCS account, otherwise it is null. For a VCS user pointing at an inactive
                // TCS employee the row is still listed, but unlinked.
                var tcsImportVcsUsers = filteredVcsUsers.GroupJoin(TcsUsers,
                                                                   v => v.TcsUserId,
                                                                   t => (Guid?) t.Id,
                                                                   (v, t) => new UserDto
                                                                   {
                                                                       Id = v.Id,
                                                                       LastName = v.LastName,
                                                                       VcsUserId = v.VcsUserId,
                                                                       TcsUserId = t.FirstOrDefault()?.Id,
                                                                       Username = v.LastName.Replace(" ", ""),
                                                                       Password = v.LastName.Replace(" ", "").ToLower(),
                                                                       Company = v.Company
                                                                   })
                                                          .ToArray();

                return Json(JsonResponseFactory.SuccessResponse(tcsImportVcsUsers));
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Beim Vcs Import ist ein Fehler aufgetreten"),ex);
                // On failure the list is still returned as success, but with the TcsUserId values
                // taken straight from VCS and not checked against TCS.
                return Json(JsonResponseFactory.SuccessResponse(filteredVcsUsers));
            }
        });
    }

    /// <summary>
    /// Guards every VCS query: asks the connection-info service for the default VCS connection
    /// string and throws when it equals string.Empty, before the server service is called.
    /// </summary>
    private VcsUserDto[] GetAllVcsUsers()
    {
        if (ConnectionInfoServiceAdminClientChannelFactory.CreateChannel()
                                                          .GetDefaultConnectionString((int) ServiceType.Vcs) == string.Empty) throw new Exception("VCS-Connectionstring ist leer.");

        return _serverAppToServerSvc.GetVcsUsers().ToArray();
    }

    /// <summary>
    /// Uses the same VCS connection-string guard as GetAllVcsUsers before asking the server service
    /// for JPS users.
    /// </summary>
    private IEnumerable<JpsUserDto> GetActiveJpsUsers()
    {
        if (ConnectionInfoServiceAdminClientChannelFactory.CreateChannel()
                                                          .GetDefaultConnectionString((int) ServiceType.Vcs) == string.Empty) throw new Exception("VCS-Connectionstring ist leer.");

        return _serverAppToServerSvc.GetJpsUsers();
    }

    private IReadOnlyList<RmaResource> GetAllRmaResources()
    {
        return _rmaResourceManager.GetAllResources();
    }

    [HttpPost]
    public JsonResult GetTcsUsers()
    {
        return TryExecute(() =>
        {
            // Name is "LastName PreName" and CurPasswordHex is the stored hash as hex, which the
            // client can compare with TcsPasswordHashOfEmpty.
            var tcsUsers = GetActiveTcsUsers().Select(t => new {t.Id,
                                                            Name = $"{t.LastName} {t.PreName}",
                                                            t.LastName,
                                                            t.PreName,
                                                            t.Salutation,
                                                            t.EmployeeNumber,
                                                            CurPasswordHex = t.PasswordHash.ToHexString(),
                                                            t.YoungestIdCardNumber});

            return Json(JsonResponseFactory.SuccessResponse(tcsUsers));
        });
    }

    [HttpPost]
    public JsonResult GetJpsUsers()
    {
        return TryExecute(() =>
        {
            var jpsUsers = GetActiveJpsUsers().ToArray().Select(t =>
                                                                     new {JpsResourceKeyDto = JsonConvert.SerializeObject(new {t.CompanyId, t.Id}),
                                                                      Name = t.Name ?? "",
                                                                      CompanyIdString = $"{t.CompanyId}",
                                                                      CompanyDescription = t.CompanyDescription ?? ""});

            return Json(JsonResponseFactory.SuccessResponse(jpsUsers));
        });
    }

    [HttpPost]
    public JsonResult GetRmaResources()
    {
        return TryExecute(() =>
        {
            var rmaResources     = GetAllRmaResources();
            var planningGroupIds = _rmaResourceManager.GetRmaResourcesByPlanningGroups(rmaResources);

            var rmaResourcesMapped = planningGroupIds.Select(t => new {
                                                                      RmaResourceKeyData = JsonConvert.SerializeObject(new
                                                                      {
                                                                                  t.RmaResourceKeyData.Id,
                                                                                  Key = t.RmaResourceKeyData.Key
                                                                      }),
                                                                      t.Name,
                                                                      AssignedPlanningGroupName = t.AssignedPlanningGroupName
                                                                 });

            return Json(JsonResponseFactory.SuccessResponse(rmaResourcesMapped));
        });
    }

    [HttpPost]
    public JsonResult GetTcsImportUsers()
    {
        return TryExecute(() =>
        {
            var tcsUsers = GetActiveTcsUsers().ToArray();

            var existingUsers = _serverAppToServerSvc.GetUsers().ToArray();

            var existingTcsUserIds = existingUsers.Select(x => x.TcsUserId).ToArray();

            // Excludes TCS accounts whose Id is already some user's TcsUserId; runs lazily when
            // returnValue is enumerated.
            var restOfTcsUser = tcsUsers.Where(x => !existingTcsUserIds.Contains(x.Id));

            var returnValue = restOfTcsUser.Select(x => new {x.Id,
                                                         DisplayName = $"{x.LastName} {x.PreName}",
                                                         x.LastName,
                                                         x.PreName,
                                                         x.Salutation,
                                                         x.EmployeeNumber,
                                                         CurPasswordHex = x.PasswordHash.ToHexString(),
                                                         x.YoungestIdCardNumber});
            try
            {
                var allVcsUsers    = GetAllVcsUsers();
                // Left join on the TCS id: the first VCS user whose TcsEmployeeId matches supplies
                // VcsEmployeeId and VcsCompany; with no match both are null.
                var returnValue2 = returnValue.GroupJoin(allVcsUsers,
                                                      t => (Guid?) t.Id,
                                                      v => v.TcsEmployeeId,
                                                      (t, v) => new {t.Id,
                                                                 t.DisplayName,
                                                                 t.LastName,
                                                                 t.PreName,
                                                                 t.Salutation,
                                                                 t.EmployeeNumber,
                                                                 VcsEmployeeId = v.FirstOrDefault()?.Id,
                                                                 VcsCompany = v.FirstOrDefault()?.Company,
                                                                 t.CurPasswordHex,
                                                                 t.YoungestIdCardNumber,
                                                                 CurPasswordForSave = t.YoungestIdCardNumber?.ToString() ?? $"{t.LastName}{t.PreName}",
                                                                 CurPasswordTypeInfo = string.IsNullOrWhiteSpace(t.CurPasswordHex) ||
                                                                                      t.CurPasswordHex.Equals(TcsPasswordHashOfEmpty, StringComparison.OrdinalIgnoreCase)
                                                                     ? $"{t.LastName}{t.PreName}".ToLower()
                                                                     : "vorhandenes TCS Passwort",
                                                                 StampCardErrorString = t.YoungestIdCardNumber == null ? "Keine Stempelkarte" : null
                                                                });


                return Json(JsonResponseFactory.SuccessResponse(returnValue2));
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Beim Tcs Import ist ein Fehler aufgetreten"), ex);
                // When the VCS lookup fails, the TCS list is still returned as success, without
                // any of the VCS or password-proposal fields.
                return Json(JsonResponseFactory.SuccessResponse(returnValue));
            }
        });
    }

    /// <summary>
    /// Wraps the TCS export: any exception is logged as a warning and turned into an empty array,
    /// so callers cannot tell a TCS failure from no active accounts.
    /// </summary>
    private IEnumerable<TcsUserDto> GetActiveTcsUsers()
    {
        try
        {
            return _stampService.ExportActiveUserAccounts();
        }
        catch (Exception exception)
        {
            _log.Warn(m => m("Fehler beim Kommunizieren mit dem TCS-Stempeldienst. {0}", exception.Message), exception);
            return new TcsUserDto[] { };
        }
    }

    [HttpPost]
    public JsonResult GetTreeViewUsers()
    {
        return TryExecute(() =>
        {
            var treeViewUsers = _serverAppToServerSvc.GetUsers().OrderBy(x => x.LastName).ThenBy(x => x.PreName)
                                                     .Select(x => new {Icon = x.Salutation == "Herr" ? "mdi mdi-human-male" : "mdi mdi-human-female",
                                                                   Title = $"{x.LastName}, {x.PreName}",
                                                                   Selectable = true,
                                                                   UserId = x.Id.ToString()}).ToArray();

            return Json(JsonResponseFactory.SuccessResponse(treeViewUsers));
        });
    }

    [AllowAnonymous]
    [HttpPost]
    public JsonResult GetUsers()
    {
        return TryExecute(() =>
        {
            var users = _serverAppToServerSvc.GetUsers();

            var usersViewModel = (MapUsers(users)).ToArray();

            return Json(JsonResponseFactory.SuccessResponse(usersViewModel));
        });
    }

    [HttpPost]
    public JsonResult GetUser(string userId)
    {
        return TryExecute(() =>
        {
            // A non-GUID id returns an error response without calling the server service.
            if (!Guid.TryParse(userId, out Guid userGuid))
                return Json(JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));

            var user = _serverAppToServerSvc.GetUser(userGuid);

            return Json(JsonResponseFactory.SuccessResponse(user));
        });
    }

    [AllowAnonymous]
    [HttpPost]
    public JsonResult AddWizardUser(UserWizardDtoViewModel userModel)
    {
        return TryExecute(() =>
        {
            var user = MapUserModel(userModel);

            // Each flag says whether that part is copied; it is cleared below when its reference
            // id is missing or cannot be parsed.
            var hasTcs       = true;
            var hasVcs       = true;
            var hasRma         = true;

            DateTime? birthday = null;
            // An unparseable birth date leaves the birthday null; an unparseable entry date falls
            // back to today.
            if (DateTime.TryParse(userModel.DateOfBirth, out var birtDate))
            {
                birthday = birtDate;
            }

            var entryDay = DateTime.Today;
            if (DateTime.TryParse(userModel.DateOfEntry, out var entDate))
            {
                entryDay = entDate;
            }
            
            // Without a valid reference user GUID, no roles, permissions or licenses are copied.
            if (!Guid.TryParse(userModel.RefUserId, out var refUserId))
            {
                hasRma = false;
            }

            if (string.IsNullOrWhiteSpace(userModel.RefVcsUserId))
            {
                hasVcs = false;
            }

            if (!Guid.TryParse(userModel.RefTcsUserId, out var refTcsUserId))
            {
                hasTcs = false;
            }

            // These three lookups run even when hasRma is false, with refUserId left as Guid.Empty
            // by the failed parse; their results are used only when hasRma is true.
            var retrivedRmaRoles = _serverAppToServerSvc.GetUserRoles(refUserId).ToList();
            var retrivedUser     = _serverAppToServerSvc.GetUsers().FirstOrDefault(x => x.Id == refUserId);

            var refUserLicenseAssignments = _licenseServiceClient.GetUserLicenseAssignments(refUserId);
            if (hasRma)
            {
                // Permissions come from the reference user and replace any permissions the form
                // sent; they become null if no user has that id.
                user.Permissions = retrivedUser?.Permissions;
            }

            var displayName = $"{userModel.LastName} {userModel.PreName}";
            Guid? newTcsEmployeeId  = null;
            int? newVcsEmployeeId = null;

            // TCS is created first so its new id can be passed to the VCS employee as
            // LinkToTcsEmployee; when TCS creation fails, the VCS employee is created unlinked.
            if (hasTcs)
            {
                newTcsEmployeeId = CreateTcsEmployee(userModel, displayName, refTcsUserId, entryDay, birthday);
            }
            if (hasVcs)
            {
                newVcsEmployeeId = CreateVcsEmployee(userModel, displayName, newTcsEmployeeId);
            }

            // Both ids may be null when creation was skipped or failed, and the user is still
            // added.
            user.VcsUserId       = newVcsEmployeeId;
            user.TcsUserId       = newTcsEmployeeId;

            // The id comes from the server service; it is needed before roles and licenses can be
            // attached.
            var newUserId = _serverAppToServerSvc.AddUser(user);

            user.Id = newUserId;

            var errorProducts = new List<string>();
            if (hasRma)
            {
                // Roles go to the new user id, not the reference user's.
                _serverAppToServerSvc.AddUserRoles(newUserId, retrivedRmaRoles);

                foreach (var refUserLicenseAssignment in refUserLicenseAssignments)
                {
                    try
                    {
                        // Each license is assigned on its own, so one failure does not stop the
                        // rest.
                        _licenseServiceClient.AssignLicense(refUserLicenseAssignment.ProductId, newUserId);
                    }
                    catch (Exception ex)
                    {
                        _log.Warn(m => m("Lizenzzuweisung fehlgeschlagen. ID: {0}", refUserLicenseAssignment.ProductId), ex);
                        // Looks up the product name for the message; a product missing from the
                        // license infos adds a null entry.
                        var licenseInfo = _licenseServiceClient.GetLicenseInfos().ToArray()
                                                               .FirstOrDefault(x => x.ProductId == refUserLicenseAssignment.ProductId);
                        errorProducts.Add(licenseInfo?.ProductName);
                    }

                }
            }

            // Success even with failures: the list names the products whose license could not be
            // assigned, and an empty list means all were assigned.
            return Json(JsonResponseFactory.SuccessResponse(errorProducts));
        });
    }

    /// <summary>
    /// Creates a VCS employee copied from the reference employee RefVcsUserId; returns the new VCS
    /// id, or null after logging a warning when the server service call throws.
    /// </summary>
    private int? CreateVcsEmployee(UserWizardDtoViewModel userModel, string displayName, Guid? newTcsEmployeeId)
    {
        var vcsEmployee = new UserWizardParams
        {
                    SourceEmployeeId    = Convert.ToInt32(userModel.RefVcsUserId),
                    DisplayName         = displayName,
                    UserName            = userModel.Username,
                    LinkToTcsEmployee   = newTcsEmployeeId
        };

        try
        {
            var newVcsEmployeeId = _serverAppToServerSvc.SaveEmployee(vcsEmployee);
            return newVcsEmployeeId;
        }
        catch (Exception exception)
        {
            _log.Warn(msg => msg("AddWizardUser VCS Aufruf fehlgeschlagen."), exception);
            return null;
        }
    }

    /// <summary>
    /// Creates a TCS employee from the reference employee tcsId plus the form's personal data;
    /// returns the new id, or null after a warning when the stamp service throws.
    /// </summary>
    private Guid? CreateTcsEmployee(UserWizardDtoViewModel userModel, string displayName, Guid tcsId, DateTime dayOfEntry, DateTime? dayOfBirth)
    {
        var tcsEmployee = new NewEmployeeWithReference
        {
                    DisplayName        = displayName,
                    ReferenceEmployeeId= tcsId,
                    Name               = userModel.LastName,
                    Entry              = dayOfEntry,
                    Birthday           = dayOfBirth,
                    FirstName          = userModel.PreName,
                    Salutation         = userModel.Salutation,
                    City               = userModel.City,
                    PostalCode         = userModel.PostalCode,
                    Mail               = userModel.Mail,
                    Street             = userModel.Street,
                    Telephone          = userModel.Telephone

        };

        try
        {
            var newTcsEmployeeId = _stampService.CreateNewEmployeeFromReferenceEmployee(tcsEmployee);
            return newTcsEmployeeId;
        }
        catch (Exception exception)
        {
            _log.Warn(msg => msg("AddWizardUser TCS Aufruf fehlgeschlagen."), exception);
            return null;
        }
    }

    [HttpPost]
    public JsonResult AddUser(UserDtoViewModel userModel)
    {
        return TryExecute(() =>
        {
            var user = MapUserModel(userModel);

            var userId = _serverAppToServerSvc.AddUser(user);

            user.Id = userId;

            return Json(JsonResponseFactory.SuccessResponse(user));
           
        });
    }

    [AllowAnonymous]
    [HttpPost]
    public JsonResult DeleteWizardUser(UserWizardDtoViewModel userModel)
    {
        return TryExecute(() =>
        {
            if (userModel.RefVcsUserId != null)
            {
                // The VCS id must be numeric; Convert.ToInt32 throws otherwise, ending the whole
                // action.
                _serverAppToServerSvc.DeactivateEmployee(Convert.ToInt32(userModel.RefVcsUserId));
            }

            if (Guid.TryParse(userModel.RefTcsUserId, out var tcsGuid))
            {
                // The leave date is DateOfLeave when it parses, otherwise today.
                var leaveDay = DateTime.Today;
                
                if (DateTime.TryParse(userModel.DateOfLeave, out var entDate))
                {
                    leaveDay = entDate;
                }
                _stampService.SetEmployeeLeave(tcsGuid, leaveDay);
            }

            // The VCS and TCS changes above have already been made when this check runs, so an
            // error response here leaves them in place.
            if (!Guid.TryParse(userModel.Id.ToString(), out var userGuid)) return Json(JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));

            _serverAppToServerSvc.RemoveUser(userGuid);
            // Licenses are cleared only after the user is removed; if RemoveUser throws, the
            // assignments remain.
            _licenseServiceClient.RemoveAllLicenseAssignments(userGuid);

            return Json(JsonResponseFactory.SuccessResponse());
        });
    }

    [HttpPost]
    public JsonResult ImportVcsUsers(IEnumerable<int> userIds)
    {
        return TryExecute(() =>
        {
            var vcsUsers = GetAllVcsUsers();
            var tcsUsers= GetActiveTcsUsers().ToArray();

            foreach (var vcsUser in (vcsUsers.Where(x => userIds.Contains(x.Id) && !string.IsNullOrEmpty(x.Name))))
            {
                var userDto = new UserDto
                {
                    Id = Guid.NewGuid(),
                    Salutation = string.Empty,
                    PreName = string.Empty,
                    LastName = vcsUser.Name ?? string.Empty,
                    Username = vcsUser.Name.RemoveWhitespace(),
                    TcsUserId = tcsUsers.FirstOrDefault(x=>x.Id == vcsUser.TcsEmployeeId)?.Id,
                    VcsUserId = vcsUser.Id,
                    Password = vcsUser.Name.RemoveWhitespace().ToLowerInvariant(),
                    UserLanguage = "de"
                };

                // Each user is added separately, so a failure partway keeps the users added before
                // it.
                _serverAppToServerSvc.AddUser(userDto);
            }

            return Json(JsonResponseFactory.SuccessResponse());
        });
    }

    [HttpPost]
    public JsonResult ImportTcsUsers(IEnumerable<Guid> userGuids)
    {
        return TryExecute(() =>
        {
            var vcsUsers = GetAllVcsUsers();
            // Calls the stamp service directly rather than GetActiveTcsUsers, so a TCS failure
            // ends the action instead of importing nothing.
            foreach (var user in _stampService.ExportActiveUserAccounts().Where(x => userGuids.Contains(x.Id)))
            {
                var passwordHex = user.PasswordHash.ToHexString();
                // A password counts as present only when its hex is not blank and not
                // TcsPasswordHashOfEmpty.
                var hasTcsPassword =!string.IsNullOrWhiteSpace(passwordHex) &&
                                    !passwordHex.Equals(TcsPasswordHashOfEmpty, StringComparison.OrdinalIgnoreCase);

                // Without a TCS password the user gets lower-case LastName+PreName, "berganna" for
                // Berg, Anna, matching what GetTcsImportUsers shows.
                var passwordHexOrDefaultPw = hasTcsPassword ? passwordHex : $"{user.LastName}{user.PreName}".ToLower(); 

                var userDto = new UserDto
                {
                    Id = Guid.NewGuid(),
                    Salutation = user.Salutation ?? string.Empty,
                    PreName = user.PreName ?? string.Empty,
                    LastName = user.LastName ?? string.Empty,
                    Username = user.YoungestIdCardNumber?.ToString() ?? $"{user.LastName}{user.PreName}",
                    TcsUserId = user.Id,
                    VcsUserId = vcsUsers.FirstOrDefault(v => v.TcsEmployeeId == user.Id)?.Id,
                    Password = passwordHexOrDefaultPw,
                    UserLanguage = "de"
                };

                // With a TCS password, the existing hash hex is handed over as a custom hash;
                // otherwise the plain default password goes through AddUser.
                if (hasTcsPassword)
                {
                    _serverAppToServerSvc.AddUserWithCustomHash(userDto, passwordHexOrDefaultPw);
                }
                else
                {
                    _serverAppToServerSvc.AddUser(userDto);
                }
                
            }

            return Json(JsonResponseFactory.SuccessResponse());

        });
    }

    [HttpPost]
    public JsonResult UpdateUser(UserDtoViewModel userModel)
    {
        return TryExecute(() =>
        {

            var user = MapUserModel(userModel);
            
            _serverAppToServerSvc.UpdateUser(user);

            return Json(JsonResponseFactory.SuccessResponse(user));
        });
    }

    /// <summary>
    /// Turns a view model into a UserDto, parsing the JSON key strings built by GetJpsUsers,
    /// GetRmaResources and MapUsers.
    /// </summary>
    public UserDto MapUserModel(UserDtoViewModel userDtoViewModel)
    {
        // Defaults are empty key objects, kept when the view model carries no key string; a string
        // that fails to parse sets the key to null instead.
        var jpsResourceKey = new JpsResourceKeyDto();
        var rmaResourceKey = new RmaResourceKeyData();
        try
        {
            if (!string.IsNullOrEmpty(userDtoViewModel.JpsResourceKeyData))
            {
                jpsResourceKey = JsonConvert.DeserializeObject<JpsResourceKeyDto>(userDtoViewModel.JpsResourceKeyData);
            }
        }
        catch (Exception ex)
        {
            _log.Error(msg => msg("Beim konvertieren der Jps-Ressource ist ein Fehler aufgetreten"),ex);
            jpsResourceKey = null;
        }

        try
        {
            if (!string.IsNullOrEmpty(userDtoViewModel.RmaResourceKeyData))
            {
                rmaResourceKey = JsonConvert.DeserializeObject<RmaResourceKeyData>(userDtoViewModel.RmaResourceKeyData);
            }
        }
        catch (Exception ex)
        {
            _log.Error(msg => msg("Beim konvertieren der Rma-Ressource ist ein Fehler aufgetreten"), ex);
            rmaResourceKey = null;
        }


        var user = new UserDto
        {
                    JpsResourceKeyDto = jpsResourceKey,
                    Id                = userDtoViewModel.Id,
                    RmaResourceId     = rmaResourceKey?.Key,
                    Company           = userDtoViewModel.Company,
                    UserLanguage      = userDtoViewModel.UserLanguage,
                    LastName          = userDtoViewModel.LastName,
                    Password          = userDtoViewModel.Password,
                    Permissions       = userDtoViewModel.Permissions,
                    PreName           = userDtoViewModel.PreName,
                    Roles             = userDtoViewModel.Roles,
                    Salutation        = userDtoViewModel.Salutation,
                    TcsUserId         = userDtoViewModel.TcsUserId,
                    Username          = userDtoViewModel.Username,
                    VcsUserId         = userDtoViewModel.VcsUserId,
                    IsSellezoAdmin        = userDtoViewModel.IsSellezoAdmin
        };


        return user;
    }

    [AllowAnonymous]
    public IReadOnlyList<UserDtoViewModel> MapUsers(IEnumerable<UserDto> userDtos)
    {
        IReadOnlyList<RmaResourceData> rmaResourceDatas;
        try
        {
            // Resources are loaded once for the whole list; on failure the list is empty, so users
            // are still returned but with a null RMA Id.
            var rmaResources = GetAllRmaResources();
            rmaResourceDatas = _rmaResourceManager.GetRmaResourcesByPlanningGroups(rmaResources);
        }
        catch (Exception ex)
        {
            _log.Error(msg => msg("Beim Rma Import ist ein Fehler aufgetreten"),ex);
            rmaResourceDatas = new List<RmaResourceData>();
        }

        var users = new List<UserDtoViewModel>();
        foreach (var userDto in userDtos)
        {
            // Matches by Key only; when no resource matches, Id is null but the user's own Key is
            // still kept.
            var foundedRmaResource = rmaResourceDatas.FirstOrDefault(x => x.RmaResourceKeyData.Key == userDto.RmaResourceId);
            var rmaResourceKey     = JsonConvert.SerializeObject(new RmaResourceKeyData
            {
                        Id  = foundedRmaResource?.RmaResourceKeyData.Id,
                        Key = userDto.RmaResourceId
            });
            // A null JpsResourceKeyDto becomes the JSON literal null, which MapUserModel reads
            // back as a null key.
            var jpsResourceKey = JsonConvert.SerializeObject(userDto.JpsResourceKeyDto);
            var user = new UserDtoViewModel
            {
                Id = userDto.Id,
                RmaResourceKeyData= rmaResourceKey,
                Company = userDto.Company,
                UserLanguage = userDto.UserLanguage,
                LastName = userDto.LastName,
                Password = userDto.Password,
                Permissions = userDto.Permissions,
                PreName = userDto.PreName,
                Roles = userDto.Roles,
                Salutation = userDto.Salutation,
                TcsUserId = userDto.TcsUserId,
                Username = userDto.Username,
                VcsUserId = userDto.VcsUserId,
                JpsResourceKeyData = jpsResourceKey,
                IsSellezoAdmin = userDto.IsSellezoAdmin
            };

            users.Add(user);
        }

        return users;
    }

    [HttpPost]
    public ActionResult UpdateUserPassword(string userId, string password)
    {
        return TryExecute(() =>
        {
            if (!Guid.TryParse(userId, out Guid userGuid))
                return Json(JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));

            if (string.IsNullOrWhiteSpace(password))
                return Json(JsonResponseFactory.ErrorResponse("Das Passwort darf nicht leer sein."));


            _serverAppToServerSvc.UpdateUserPassword(userGuid, password);


            return Json(JsonResponseFactory.SuccessResponse());
        });
    }

    [HttpPost]
    public JsonResult DeleteUser(string userId)
    {
        return TryExecute(() =>
        {
            if (!Guid.TryParse(userId, out Guid userGuid)) 
                return Json(JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));

            _serverAppToServerSvc.RemoveUser(userGuid);
            _licenseServiceClient.RemoveAllLicenseAssignments(userGuid);

            return Json(JsonResponseFactory.SuccessResponse());
        });
    }

    [HttpPost]
    public ActionResult DeleteUsers()
    {
        return TryExecute(() =>
        {
            _serverAppToServerSvc.RemoveAllUsers();
            _licenseServiceClient.ClearLicenseAssignments();

            return Json(JsonResponseFactory.SuccessResponse());
        });
    }

}
