/*
 * Serves the pages and JSON endpoints that let the web UI inspect and control client machines:
 * listing them, checking their state, installing updates, logging users off, restarting and
 * reading their logs. Nearly every action forwards to the injected IServerAppToServerSvc and
 * reshapes its result into an anonymous object or a JsonResponseFactory response before returning
 * it as JSON. Most actions run their work inside TryExecute, which comes from the base controller
 * or SharedControllerMethods. The update actions use the caller's address to decide whether a
 * target machine is the one sending the request, and pass that decision as the remote flag to
 * InstallMultiple.
 */
using AutoMapper;
using SYRATO.CommonExtensions;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using LazyCache;
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Xml.Linq;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SimpleInjector;
using static SYRATO.SELLEZO.ServerApp_.Models.SharedControllerMethods;
namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// Every action requires authorization unless it carries AllowAnonymous, as RefreshClientInfo,
    /// UpdateMachines and GetClientUpdatesInProgress do; NoCache applies to the whole controller.
    /// </summary>
    [AuthorizeAttribute]
    [NoCache]
    // ReSharper disable once InconsistentNaming
    public class ClientsController : SyratoBaseController
    {
        /// <summary>
        /// Used only by GetClientsForInstallWithLogOff, which passes each client's reported .NET
        /// Framework value through CheckFor45PlusVersion before listing it.
        /// </summary>
        private readonly INetFrameworkVersionMapper _netFrameworkVersionMapper;
        /// <summary>
        /// Carries out every client operation; this controller only reads its results and adapts
        /// them for JSON.
        /// </summary>
        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        private readonly IAppCache _memoryCache;

        public ClientsController(IServerAppToServerSvc serverAppToServerSvc, INetFrameworkVersionMapper netFrameworkVersionMapper, IAppCache memoryCache)
        {
            _netFrameworkVersionMapper = netFrameworkVersionMapper;
            _memoryCache = memoryCache;
            _serverAppToServerSvc = serverAppToServerSvc;
        }

        public ActionResult Index()
        {
            return View();
        }
        public ActionResult Updates()
        {
            return View();
        }

        /// <summary>
        /// The route takes the machine name from the path, so Clients/Details/PC01 binds
        /// machineName to PC01; only MachineName is set on the view model and no client data is
        /// loaded here.
        /// </summary>
        [Route("Clients/Details/{machineName}")]
        public ActionResult Details(string machineName)
        {
            var viewModel = new ClientDetailsViewModel
            {
                Client = new ClientViewModel
                {
                    MachineName = machineName
                }
            };

            return View(viewModel);
        }

        /// <summary>
        /// AllowAnonymous lets callers reach this action without the authorization the class
        /// requires; it only asks the service to refresh and returns a bare success response.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public JsonResult RefreshClientInfo(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.RefreshClientInfo(machineName);
                return Json(JsonResponseFactory.SuccessResponse());
            });
    
        }

        /// <summary>
        /// The service's boolean result becomes the payload of a success response, so an
        /// unreachable client still gets a success response, carrying false.
        /// </summary>
        [HttpPost]
        public JsonResult TestConnectionToClient(string machineName)
        {
            return TryExecute(() =>
            {
                var success = _serverAppToServerSvc.TestConnectionToClient(machineName);
                return Json(JsonResponseFactory.SuccessResponse(success));
            });
        }

        /// <summary>
        /// Not limited to POST and not wrapped in TryExecute; the service's string is returned
        /// unchanged as text/plain.
        /// </summary>
        public ContentResult GetSystemInfo()
        {
            var systemInfo = _serverAppToServerSvc.GetSystemInfo();
            
            return Content(systemInfo, "text/plain");
        }

        /// <summary>
        /// Projects each updateable client to four fields and keeps only the first entry per
        /// MachineName (MoreLinq DistinctBy), so a machine returned twice by the service is listed
        /// once; a null products array is passed to the service as is.
        /// </summary>
        [HttpPost]
        public ActionResult GetClientsToUpdate(string[] products = null)
        {
            return TryExecute(() =>
            {
                var clients = _serverAppToServerSvc.GetUpdateableClients(products)
                    .Select(client => new { client.MachineName, client.IpAddress, client.Status, client.Version })
                    .DistinctBy(x => x.MachineName);

                return Json(clients);
            });
        }

        /// <summary>
        /// Unlike GetClientsToUpdate, this keeps duplicates, has no Version field and wraps the
        /// list in a success response instead of sending it bare.
        /// </summary>
        [HttpPost]
        public ActionResult GetInstallableClients(string[] products = null)
        {
            return TryExecute(() =>
            {
                var clients = _serverAppToServerSvc.GetInstallableClients(products)
                    .Select(client => new { client.MachineName, client.IpAddress, client.Status });
                return Json(JsonResponseFactory.SuccessResponse(clients));
            });
        }

        /// <summary>
        /// These return void, so the HTTP response has no content; they are not limited to POST and
        /// not wrapped in TryExecute.
        /// </summary>
        public void RefreshUpdateableClientsStatus(string[] products = null)
        {
            _serverAppToServerSvc.RefreshUpdateableClientsStatus(products);
        }
        public void RefreshInstallableClientsStatus(string[] products = null)
        {
            _serverAppToServerSvc.RefreshInstallableClientsStatus(products);
        }

        /// <summary>
        /// Rows sort by Status descending, using the enum's underlying values, then by machine
        /// name; IpAddress becomes an empty string when the client has no Network record.
        /// </summary>
        [HttpPost]
        public JsonResult GetClients()
        {
            return TryExecute(() =>
            {
                var clients = _serverAppToServerSvc.GetClients()
                    .Select(client => new
                    {
                        client.MachineName, client.Status, client.OsName, NetFxVersion = client.NetFrameworkVersion,
                        IpAddress = client.Network?.IpAddress ?? string.Empty,
                        client.ConfiguredServerAddress, client.MachineWasRebootedRecently,
                        client.DriveHasEnoughFreeSpace
                    })
                    .OrderByDescending(client => client.Status)
                    .ThenBy(client => client.MachineName);

                return Json(clients);
            });
        }


        /// <summary>
        /// Lists the machines eligible for an install with log-off and marks each one as remote or
        /// local relative to the caller's address.
        /// </summary>
        [HttpPost]
        public JsonResult GetClientsForInstallWithLogOff()
        {
            return TryExecute(() =>
            {

                // A request sent from the server itself arrives with a loopback address, which
                // never equals a client's stored IP, so it is replaced by the server's own IPv4
                // address before comparing.
                var requestIp = Request.ServerVariables["REMOTE_ADDR"];

                if (requestIp == "::1" || requestIp == "127.0.0.1")
                {
                    requestIp = GetLocalIp();
                }


                var clients = _serverAppToServerSvc.GetClients()
                    .Where(x => x.Status == ClientStatus.NoUpdateNeeded || x.Status == ClientStatus.Idle && x.RegAsmPossible)
                    .Select(x => new
                    {
                        x.MachineName,
                        x.OsName,
                        Status = x.Status.GetEnumDescription(),
                        NetFxVersion = _netFrameworkVersionMapper.CheckFor45PlusVersion(x.NetFrameworkVersion),
                        IpAddress = x.Network?.IpAddress ?? string.Empty,
                        ConfiguredAddress = x.ConfiguredServerAddress,
                        IsRemote = (x.Network?.IpAddress ?? string.Empty) != requestIp
                    });
                return Json(clients);
            });
        }

        /// <summary>
        /// Resolves the server's host name and returns the first address in DNS order whose family
        /// is InterNetwork (IPv4); returns an empty string when there is none, for example on an
        /// IPv6-only host.
        /// </summary>
        private string GetLocalIp()
        {

            var hostName = Dns.GetHostName();
            var host = Dns.GetHostAddresses(hostName);

            foreach (var ipAddress in host)
            {
                if (ipAddress.AddressFamily.ToString() == "InterNetwork")
                {
                    return ipAddress.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Guid.Parse throws on a malformed or missing fileId, so Install is never called with an
        /// unparsed id.
        /// </summary>
        [HttpPost]
        public JsonResult Update(string machineName, string fileId)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.Install(machineName, Guid.Parse(fileId));
                return Json(new { success = true, message = "Update wird ausgeführt." });
            });
        }

        /// <summary>
        /// Accepts a JSON array of MachineUpdateDto as one string, records the requested updates
        /// for each machine, starts installation only on Idle machines, and sends one notification
        /// mail for the machines that are offline or unknown.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public JsonResult UpdateMachines(string machineUpdateDtosParam)
        {
            return TryExecute(() =>
            {
                var machineUpdateDtosList = JsonConvert.DeserializeObject<MachineUpdateDto[]>(machineUpdateDtosParam);

                // Grouping collapses repeated entries: [{A, Idle, id1}, {A, Idle, id2}, {B,
                // Offline, id3}] becomes A with ids id1, id2 and B with id3, and each machine's
                // status is taken from its first entry only.
                var machineUpdateDtos = machineUpdateDtosList
                    .GroupBy(x => x.MachineName)
                    .Select(y => new
                    {
                        name = y.Key,
                        status = y.Select(x => x.Status).FirstOrDefault(),
                        ids = y.Select(c => c.Id)
                    }).ToList();

                // The sender's machine name is worked out so that an install on the sender's own
                // machine can be flagged as not remote.
                var requestSenderIpAddress = Request.UserHostAddress;
                string requestSenderMachineName = null;
                // A loopback sender is the server itself, so Environment.MachineName names it.
                if (requestSenderIpAddress == IPAddress.Loopback.ToString() ||
                    requestSenderIpAddress == IPAddress.IPv6Loopback.ToString())
                {
                    requestSenderMachineName = Environment.MachineName;
                }
                else
                {
                    // Otherwise the sender is looked up only among the machines in this request,
                    // matched by stored IP; when none matches, the name stays null.
                    var machine = _serverAppToServerSvc
                        .GetClientsWithDetails(machineUpdateDtos.Select(x => x.name).ToList())
                        .Where(x => x.Client.Network?.IpAddress == requestSenderIpAddress).Select(x => x.Client.MachineName)
                        .FirstOrDefault();

                    requestSenderMachineName = machine;
                }

                foreach (var machine in machineUpdateDtos)
                {
                    // Updates are recorded for every machine, whatever its status, before any
                    // installation starts.
                    _serverAppToServerSvc.AddClientUpdatesToDatabase(machine.name, null, machine.ids);

                    // With no known sender, every machine is treated as remote; otherwise only the
                    // machine whose name equals the sender's counts as local.
                    var isRemoteMachine = true;
                    if (!string.IsNullOrWhiteSpace(requestSenderMachineName))
                    {
                        isRemoteMachine = machine.name != requestSenderMachineName;
                    }

                    // Only Idle machines get InstallMultiple now; for every other status only the
                    // database record made above exists.
                    if (machine.status == ClientStatus.Idle)
                    {

                        _serverAppToServerSvc.InstallMultiple(machine.name, isRemoteMachine);

                    }
                }


                // Offline and Unknown machines are collected so that one SendMailForOfflineClients
                // call covers all of them, and no call is made when the list is empty.
                var offlineMachineNames = machineUpdateDtos
                    .Where(x => x.status is ClientStatus.Offline or ClientStatus.Unknown).Select(x => x.name).ToList();

                if (offlineMachineNames.Any())
                {
                    _serverAppToServerSvc.SendMailForOfflineClients(offlineMachineNames);
                }

                return Json(new { success = true, message = "Update wird ausgeführt." });
            });
        }

        /// <summary>
        /// machineNames is a JSON string array; the key ClientUpadtesInProgress is part of the
        /// response shape, so renaming it changes what callers receive.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public JsonResult GetClientUpdatesInProgress(string machineNames)
        {
            return TryExecute(() =>
            {
                var machines = JsonConvert.DeserializeObject<string[]>(machineNames);
                var str = _serverAppToServerSvc.GetClientUpdatesInProgress(machines);
                return Json(new { success = true, ClientUpadtesInProgress = str });
            });
        }

        [HttpPost]
        public JsonResult UpdateMultiple(string machineName, string[] fileIds)
        {
            // The client lookup, the sender check and the database write all run before
            // TryExecute.
            var client = _serverAppToServerSvc.GetClientDetails(machineName);
            var requestSenderIpAddress = Request.UserHostAddress;

            // The sender counts as the target client when its address equals the client's stored
            // IP or is an IPv4 or IPv6 loopback address; in that case the install is not flagged
            // as remote.
            var clientIsSender = client.Client.Network.IpAddress == requestSenderIpAddress || Equals(IPAddress.Parse(requestSenderIpAddress), IPAddress.Loopback) ||
                                 Equals(IPAddress.Parse(requestSenderIpAddress), IPAddress.IPv6Loopback);

            // Records for all fileIds are written before InstallMultiple is called, and
            // InstallMultiple receives only the machine name and the remote flag, not the ids.
            _serverAppToServerSvc.AddClientUpdatesToDatabase(machineName, null, fileIds.Select(Guid.Parse));

            return TryExecute(() =>
            {
                var fileIdGuids = fileIds.Select(x => Guid.Parse(x)).ToArray();
                _serverAppToServerSvc.InstallMultiple(machineName, !clientIsSender);
                return Json(new { success = true, message = "Updates werden ausgeführt." });
            });
        }

        [HttpPost]
        public JsonResult CancelUpdateMultiple(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.CancelInstallMultiple(machineName);
                return Json(new { success = true, message = "Update wird ausgeführt." });
            });
        }

        [HttpPost]
        public JsonResult UpdateWithLogOff(string machineName, string fileId)
        {
            return TryExecute(() =>
            {
                // Users are logged off before the install starts, and their account and connection
                // state are captured so the response reports who was signed in.
                var foregroundUserAccounts = _serverAppToServerSvc.LogOffUsers(machineName);

                var userConnectionStateMapping = foregroundUserAccounts
                    .Select(x => new { userAccount = x.UserAccount, connectionState = x.ConnectionState })
                    .ToArray();

                _serverAppToServerSvc.Install(machineName, Guid.Parse(fileId));

                return Json(new { success = true, logOffResult = userConnectionStateMapping, message = "Update wird ausgeführt."
                });
            });
        }

        [HttpPost]
        public JsonResult UpdateAll(string fileId, string[] products)
        {
            return TryExecute(() =>
            {
                // The query is lazy, so the service is called when the foreach below runs; only
                // distinct clients whose status is Idle get the file, and all others are skipped
                // without notice.
                var updateableClients = _serverAppToServerSvc.GetUpdateableClients(products)
                    .Select(client => new { client.MachineName, client.IpAddress, client.Status, client.Version })
                    .DistinctBy(x => x.MachineName)
                    .Where(x => x.Status == ClientStatus.Idle);


                foreach (var client in updateableClients)
                {
                    _serverAppToServerSvc.Install(client.MachineName, Guid.Parse(fileId));
                }

                return Json(new { success = true, message = "Update wird ausgeführt." });

            });
        }

        [HttpPost]
        public JsonResult UpdateAllWithLogOff(string fileId)
        {
            return TryExecute(() =>
            {
                // The service performs both the log-off and the install across clients; this
                // action only reshapes the returned accounts into userAccount and connectionState
                // pairs.
                var foregroundUserAccounts = _serverAppToServerSvc
                    .InstallAllWithLogOff(Guid.Parse(fileId));

                var userConnectionStateMapping = foregroundUserAccounts.Select(x =>
                    new { userAccount = x.UserAccount, connectionState = x.ConnectionState }).ToArray();

                return Json(new { success = true, logOffResult = userConnectionStateMapping, message = "Update wird ausgeführt." });

            });
        }

        [HttpPost]
        public JsonResult ClearLog(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.ClearLog(machineName);
                return Json(new { success = true, message = "Log wurde geleert." });
            });
        }

        [HttpPost]
        public JsonResult GetDriveHasEnoughFreeSpace(string machineName)
        {
            return TryExecute(() =>
            {
                var hasEnoughFreeSpace = _serverAppToServerSvc.GetDriveHasEnoughFreeSpace(machineName);
                return Json(JsonResponseFactory.SuccessResponse(hasEnoughFreeSpace));
            });
        }

        [HttpPost]
        public JsonResult GetMachineWasRebootedRecently(string machineName)
        {
            return TryExecute(() =>
            {
                var wasRebooted = _serverAppToServerSvc.GetMachineWasRebootedRecently(machineName);
                return Json(JsonResponseFactory.SuccessResponse(wasRebooted));
            });
        }

        [HttpPost]
        public JsonResult GetLog(string machineName)
        {
            return TryExecute(() =>
            {
                // Each record's Xml is parsed as an event document: EventName is the Name
                // attribute of the first EventData element, TaskEventId is the text of the first
                // EventID element, and each is null when missing; matching on LocalName ignores
                // XML namespaces. The Select is not materialised, so parsing happens when the JSON
                // result enumerates it.
                var logRecords = _serverAppToServerSvc.GetLog(machineName)
                    .Select(x =>
                    {
                        var xml = XDocument.Parse(x.Xml);
                        return new
                        {
                            x.TaskName,
                            x.TimeStamp,
                            EventName = xml.Descendants()
                                .FirstOrDefault(y => y.Name.LocalName == "EventData")?.Attributes()
                                .FirstOrDefault(y => y.Name == "Name")?.Value,
                            TaskEventId = xml.Descendants().FirstOrDefault(y => y.Name.LocalName == "EventID")?.Value,
                            Xml = x.Xml
                        };
                    });

                return Json(JsonResponseFactory.SuccessResponse(logRecords));
            });
        }

        [HttpPost]
        public JsonResult GetUserSessionsOfMachine(string machineName)
        {
            return TryExecute(() =>
            {
                var userAccounts = _serverAppToServerSvc.GetUserSessionsOfMachine(machineName);

                // An empty list gives a response with no userAccounts property at all rather than
                // an empty array.
                if (!userAccounts.Any())
                {
                    return Json(new { success = true });
                }

                return Json(new { success = true, userAccounts });
            });
        }

        [HttpPost]
        public JsonResult GetAllUserSessions()
        {
            return TryExecute(() =>
            {
                var userAccounts = _serverAppToServerSvc.GetAllUserSessions();

                // As in GetUserSessionsOfMachine, no sessions means the userAccounts property is
                // left out of the response.
                if (!userAccounts.Any())
                {
                    return Json(new { success = true });
                }

                return Json(new { success = true, userAccounts });
            });
        }

        /// <summary>
        /// RestartAll, Restart and Shutdown each forward a single command to the service and return
        /// a bare success response.
        /// </summary>
        [HttpPost]
        public JsonResult RestartAll()
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.RestartAll();
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult Restart(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.Restart(machineName);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult Shutdown(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.Shutdown(machineName);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult GetAvailableSetups(string machineName)
        {
            return TryExecute<JsonResult>(() =>
            {
                // FileVersionComputed is sent as its string form; Alias and Id pass through
                // unchanged.
                var files = _serverAppToServerSvc.GetAvailableSetups(machineName)
                    .Select(file => new { Alias = file.Alias, FileVersion = file.FileVersionComputed.ToString(), Id = file.Id });
                return Json(JsonResponseFactory.SuccessResponse(files));
            });
        }

        [HttpPost]
        public JsonResult CancelTask(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.CancelTask(machineName);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult DeleteClient(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.DeleteClient(machineName);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult StartVncServer(string machineName)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.StartVncServer(machineName);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        /// <summary>
        /// Reads the viewer executable from App_Data entirely into memory and sends it as an
        /// octet-stream download; it is not limited to POST, and a missing file makes ReadAllBytes
        /// throw.
        /// </summary>
        public FileResult DownloadVncViewer()
        {
            var filePath = Path.Combine(Server.MapPath("~/App_Data"), "vncviewer64.exe");
            var fileBytes = System.IO.File.ReadAllBytes(filePath);

            return File(fileBytes, MediaTypeNames.Application.Octet, "vncviewer64.exe");
        }

        [HttpPost]
        public ActionResult RestartService(string machineName)
        {
            return TryExecute(() =>
            {
                var success = _serverAppToServerSvc.RestartService(machineName);
                return Json(JsonResponseFactory.SuccessResponse(success));
            });
        }

        /// <summary>
        /// Calls the service directly, outside TryExecute, and reports success whenever that call
        /// returns.
        /// </summary>
        [HttpPost]
        public ActionResult SendSystemInfo()
        {
            _serverAppToServerSvc.TransmitSystemInformations();
            return Json(JsonResponseFactory.SuccessResponse());
        }


        /// <summary>
        /// clients and fileId are bound from the request by model binding; the per-user connection
        /// states returned by the service become the success payload.
        /// </summary>
        [HttpPost]
        public ActionResult UpdateClientsWithLogOff(IReadOnlyList<string> clients, Guid fileId)
        {
            return TryExecute(() =>
            {
                var foregoundUserConnectionStates = _serverAppToServerSvc.InstallClientsWithLogOff(clients, fileId);
                return Json(JsonResponseFactory.SuccessResponse(foregoundUserConnectionStates));
            });
        }

        [HttpPost]
        public ActionResult SendClientInfo(string machineName)
        {
            return TryExecute(() =>
            {
                // The send runs on a thread-pool task that is not awaited, so success is returned
                // at once, and an exception inside the task never reaches TryExecute or the
                // response.
                Task.Run(() => { _serverAppToServerSvc.SendClientDetails(machineName); });
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

    }
}
