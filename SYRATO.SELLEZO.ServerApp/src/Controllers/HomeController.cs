/*
 * Serves the start and registration views of the server app and the POST actions that return JSON
 * counts and warnings for its overview page. Data comes from three sources: the injected server
 * service, the license service, and a connection-info admin service reached through a pipe channel
 * factory. That factory is created lazily on first use, each action opens a new channel from it,
 * and Dispose aborts it, so channels last only as long as the controller. Each JSON action runs
 * its body inside SharedControllerMethods.TryExecute and wraps its payload with
 * JsonResponseFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web.Mvc;
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.Communication_;
using System.Data.SqlClient;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.ServerApp_.Extensions;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// [Authorize] requires an authenticated user for every action here, including Index and
    /// Register.
    /// </summary>
    [NoCache]
    [Authorize]
    public class HomeController : SyratoBaseController
    {
        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        private readonly ILicenseService _licenseServiceClient;
        private readonly ILog _log = LogManager.GetLogger<HomeController>();

        /// <summary>
        /// Lazy, so the pipe factory is built only by actions that talk to the connection-info
        /// service; Dispose then uses IsValueCreated to skip it otherwise.
        /// </summary>
        private readonly Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>> _connectionInfoServiceAdminClientChannelFactory =
            new Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>>(() =>
                ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(
                    ServiceAddresses.ConnectionInfoServiceAdminPipeClient));



        public HomeController(IServerAppToServerSvc serverAppToServerSvc, ILicenseService licenseServiceClient)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
            _licenseServiceClient = licenseServiceClient;
        }

        public ActionResult Index()
        {
            return View();
        }

        private ChannelFactory<IConnectionInfoServiceAdminClient>
            ConnectionInfoServiceAdminClientChannelFactory =>
                _connectionInfoServiceAdminClientChannelFactory.Value;

        // The channels are not closed one by one: closing the factory at the end of the request closes them all,
        // so no session to the connection-info service stays open.
        protected override void Dispose(bool disposing)
        {
            // Abort ends the factory at once, without the graceful close that Close would attempt.
            if (disposing && _connectionInfoServiceAdminClientChannelFactory.IsValueCreated)
                _connectionInfoServiceAdminClientChannelFactory.Value.Abort();
            base.Dispose(disposing);
        }

        public ActionResult Register()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetOverviewUpdatesClientsRolesUsers()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var dto = _serverAppToServerSvc.GetOverview();

                var res = new
                {
                    UpdatesCount = dto.UpdatesCount,
                    ClientsCount = dto.ClientsCount,
                    RolesCount = dto.RolesCount,
                    UsersCount = dto.UsersCount,
                };

                return Json(JsonResponseFactory.SuccessResponse(res));
            });
        }

        [HttpPost]
        public JsonResult GetOverviewLicenses()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Only the number of license entries is sent, not the entries themselves.
                var res = _licenseServiceClient.GetLicenseInfos().Count();
                return Json(JsonResponseFactory.SuccessResponse(res));
            });
        }

        [HttpPost]
        public JsonResult SaveOsaRegistration(OsaRegistration osaRegistration)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                _serverAppToServerSvc.SaveOsaRegistration(osaRegistration);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult GetOverviewConnectionsAndBackups()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // ToArray fetches the list once, so the count and the backup check both use the
                // same snapshot without a second service call.
                var connections = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnections().ToArray();
                var lastBackupDates = CheckLastBackups(connections);

                var res = new
                {
                    ConnectionsCount = connections.Count(),
                    BackupWarnings = lastBackupDates,
                };

                return Json(JsonResponseFactory.SuccessResponse(res));
            });
        }

        [HttpPost]
        public JsonResult GetOverviewAppLogWarnings()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // An empty default connection string, queried with 9000, is reported as no
                // database connection, and the check stops before any PCs are read.
                if (ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000) == string.Empty)
                {
                    return Json(JsonResponseFactory.ErrorResponse("Es konnte keine Verbindung zur VCS-Datenbank hergestellt werden.\nBitte prüfen Sie, ob Sie eine Verbindung konfiguriert haben und ob diese funktioniert."));
                }
                
                var clients = _serverAppToServerSvc.GetClients();
                // Grouping by the exact name and keeping each group's first name yields one entry
                // per distinct name; the product, IP and change date gathered per group are
                // dropped.
                var affectedPcs = _serverAppToServerSvc
                    .GetPcsAffectedBySyrato()
                    .GroupBy(x => x.Name)
                    .Select(x => new { Name = x.Key, Entry = x.Select(entry => new { entry.Name, entry.Product, entry.Ip, entry.ChangeDate }) })
                    .Select(x => x.Entry.First().Name)
                    .ToArray();

                // Left join on lowercased, trimmed names that keeps a PC only when no client
                // matches it. For example, affected PC "PC-A " is dropped if client "pc-a" exists.
                // The result is the names of affected PCs that are not known clients.
                var res = affectedPcs
                    .GroupJoin(
                        clients, 
                        pcName => pcName.ToLower().Trim(), 
                        y => y.MachineName.ToLower().Trim(), 
                        (x, y) => new { AppLog = x, Client = y })
                    .SelectMany(
                        xy => xy.Client.DefaultIfEmpty(),
                        (x, y) => new { x.AppLog, Client = y })
                    .Where(x => x.Client == null)
                    .Select(x => x.AppLog)
                    .ToArray();

                return Json(JsonResponseFactory.SuccessResponse(res));
            });
        }

        [HttpPost]
        public JsonResult GetMode()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // This is the same connection probe as the app-log check; "ok" means a non-empty
                // default connection string came back.
                if (ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000) == string.Empty)
                {
                    return Json(JsonResponseFactory.ErrorResponse("Es konnte keine Verbindung zur VCS-Datenbank hergestellt werden.\nBitte prüfen Sie, ob Sie eine Verbindung konfiguriert haben und ob diese funktioniert."));
                }

                return Json(JsonResponseFactory.SuccessResponse("ok"));
            });
        }

        [HttpPost]
        public JsonResult GetOsaUser()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Success only when the stored registration has a non-empty name; both null and ""
                // give the error response.
                var user = _serverAppToServerSvc.GetOsaRegistration().Name;

                return string.IsNullOrEmpty(user) ? Json(JsonResponseFactory.ErrorResponse("Es wurde noch keine OSA ID mit SELLEZO registriert.")) : Json(JsonResponseFactory.SuccessResponse("ok"));
            });
        }

        /// <summary>
        /// Returns "catalog date" strings for databases whose last backup is more than five days
        /// old. For each connection, the catalog name is parsed from the connection string and the
        /// date comes from the server service. Any exception there, such as a malformed connection
        /// string, is logged at trace level and that connection is skipped, as are connections with
        /// no date.
        /// </summary>
        private IEnumerable<string> CheckLastBackups(IEnumerable<ConnectionInfo> connections)
        {
            var maxAge = TimeSpan.FromDays(5);

            var dates = connections
                .Select(connectionInfo =>
                {
                    try
                    {
                        var builder = new SqlConnectionStringBuilder
                            {ConnectionString = connectionInfo.ConnectionString};
                        return new
                        {
                            LastBackupDate =
                            _serverAppToServerSvc.GetLastBackupDate(connectionInfo.ConnectionString),
                            builder.InitialCatalog
                        };
                    }
                    catch (Exception ex)
                    {
                        _log.Trace(m => m(ex.Message), ex);
                        return null;
                    }
                })
                .Where(x => x != null && x.LastBackupDate != null)
                .Where(x =>
                {
                    // Compared against local DateTime.Now and strictly greater than five days: a
                    // backup six days old is listed, one exactly five days old is not; {1:d}
                    // writes the short date in the current culture.
                    var age = DateTime.Now - x.LastBackupDate;
                    return age > maxAge;
                })
                .Select(x => string.Format("{0} {1:d}", x.InitialCatalog, x.LastBackupDate))
                .ToArray();

            return dates;
        }
    }
}
