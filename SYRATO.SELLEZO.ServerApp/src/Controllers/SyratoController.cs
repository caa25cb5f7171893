/*
 * MVC controller behind the server app's admin pages that answers mostly JSON actions. The actions
 * forward calls to the injected server service, read the local Windows Firewall rules, query the
 * connection-info admin service, resolve DNS names and ping hosts. Service-discovery results are
 * reshaped into nested TreeNode lists in one of three groupings, with small regex and Uri helpers
 * that shorten endpoint addresses, contract names and scopes. The connection-info channel factory
 * is built lazily. Each action that uses it opens its own channel, and Dispose aborts the factory
 * only if some action created it.
 */
using SYRATO.CommonExtensions;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Models;
using NetFwTypeLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// Authorize on the class means every action, including the DNS and ping helpers, needs an
    /// authenticated user.
    /// </summary>
    [NoCache]
    [Authorize]
    public class SyratoController : SyratoBaseController
    {
        /// <summary>
        /// Injected through the constructor; most data actions are thin wrappers around calls on
        /// this service.
        /// </summary>
        private readonly IServerAppToServerSvc _serverAppToServerSvc;

        /// <summary>
        /// Supplies the fresh and cached service lists that the tree actions turn into nodes.
        /// </summary>
        private readonly IDiscovery _discovery;

        private readonly Common.Logging.ILog _log = Common.Logging.LogManager.GetLogger<SyratoController>();

        public SyratoController(IServerAppToServerSvc serverAppToServerSvc, IDiscovery discovery)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
            _discovery = discovery;
        }

        /// <summary>
        /// Lazy, so requests that never touch the connection-info service never build a factory,
        /// and Dispose can tell whether there is anything to abort.
        /// </summary>
        private readonly Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>> _connectionInfoServiceAdminClientChannelFactory =
                new Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>>(() => ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient));

        private ChannelFactory<IConnectionInfoServiceAdminClient> ConnectionInfoServiceAdminClientChannelFactory => _connectionInfoServiceAdminClientChannelFactory.Value;

        // The channels are not closed one by one: closing the factory at the end of the request closes them all,
        // so no session to the connection-info service stays open.
        protected override void Dispose(bool disposing)
        {
            // Checking IsValueCreated first keeps Dispose from building a factory only to abort
            // it.
            if (disposing && _connectionInfoServiceAdminClientChannelFactory.IsValueCreated)
                _connectionInfoServiceAdminClientChannelFactory.Value.Abort();
            base.Dispose(disposing);
        }

        public ActionResult AppLog()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetLicensesUsed()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var response = _serverAppToServerSvc.GetLicensesUsed();
                return Json(JsonResponseFactory.SuccessResponse(response));
            });
        }

        [HttpPost]
        public JsonResult ServerMigrationFirewallRulesToggle()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var response = _serverAppToServerSvc.ServerMigrationFirewallRulesToggle();
                return Json(JsonResponseFactory.SuccessResponse(response));
            });
        }

        [HttpPost]
        public JsonResult GetSingleWorkstationModeStatus()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var ip = _serverAppToServerSvc.GetConfiguredActiveIp();
                if (ip == "127.0.0.1")
                {
                    return Json(JsonResponseFactory.SuccessResponse(true));
                }

                return Json(JsonResponseFactory.SuccessResponse(false));
            });
        }

        [HttpPost]
        public JsonResult ToggleSingleWorkstationMode()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                _serverAppToServerSvc.ToggleSingleWorkstationMode();
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult CheckServerMigrationStatus()
        {
            try
            {
                // Creates the Windows Firewall policy COM object from its ProgID and reads the
                // rules configured on the machine this code runs on.
                var firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                var existingRuleNames = firewallPolicy.Rules
                                                      .OfType<INetFwRule>()
                                                      .Select(x => x.Name)
                                                      .ToArray();

                var syratoServerMigrationRuleNames = new[]
                {
                    "SYRATO SELLEZO Server Serverumzug",
                    "SYRATO WcfUdp Serverumzug"
                };

                // One of the two fixed rule names existing is enough for server migration to count
                // as active; both are not required.
                var serverMigrationIsActive = existingRuleNames.Intersect(syratoServerMigrationRuleNames).Any();

                return Json(JsonResponseFactory.SuccessResponse(serverMigrationIsActive));
            }
            catch (Exception ex)
            {
                // This action handles its own errors instead of going through TryExecute, logging
                // the exception and returning an error response with the same text.
                _log.Error(m => m("Fehler: Serverumzug Status konnte nicht ermittelt werden."), ex);
                return Json(JsonResponseFactory.ErrorResponse("Fehler: Serverumzug Status konnte nicht ermittelt werden."));
            }
        }

        [HttpPost]
        public JsonResult GetAppLog()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var connectionString = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000);

                // An empty connection string ends the request with an error before any call to the
                // server service is made.
                if (connectionString == string.Empty)
                {
                    return Json(JsonResponseFactory.ErrorResponse("Es konnte keine Verbindung zur VCS-Datenbank hergestellt werden.\nBitte prüfen Sie, ob Sie eine Verbindung konfiguriert haben und ob diese funktioniert."));
                }

                var clients = _serverAppToServerSvc.GetClients();

                // Rows are grouped by exact Name, keeping the first row's Name and Ip, the
                // distinct products joined with ",", and the latest ChangeDate. They are then
                // left-joined to clients on lower-cased, trimmed names, so "PC1 " matches client
                // "pc1" and sets isClientPc. A PC with no client still appears with isClientPc
                // false. A PC matching two clients appears twice. Because grouping is
                // case-sensitive but the join is not, "PC1" and "pc1" stay two rows.
                var appLogResult = _serverAppToServerSvc.GetPcsAffectedBySyrato()
                                                        .GroupBy(x => x.Name, (x, y) => new
                                                        { Name = x, Entry = y.Select(entry => new { entry.Name, entry.Product, entry.Ip, entry.ChangeDate }) })
                                                        .Select(x => new
                                                        {
                                                            Name = x.Entry.First().Name,
                                                            Ip = x.Entry.First().Ip,
                                                            Products = x.Entry.Select(p => p.Product).Distinct().SeparatedBy(","),
                                                            ChangeDate = x.Entry.Max(z => z.ChangeDate)
                                                        })
                                                        .GroupJoin(clients, x => x.Name.ToLower().Trim(), y => y.MachineName.ToLower().Trim(), (x, y) => new { AppLog = x, Client = y })
                                                        .SelectMany(xy => xy.Client.DefaultIfEmpty(), (x, y) => new { x.AppLog, Client = y })
                                                        .Select(x => new
                                                        {
                                                            isClientPc = x.Client != null,
                                                            name = x.AppLog.Name,
                                                            ip = x.AppLog.Ip,
                                                            changeDate = x.AppLog.ChangeDate,
                                                            products = x.AppLog.Products
                                                        });

                return Json(JsonResponseFactory.SuccessResponse(appLogResult));
            });
        }

        [HttpPost]
        public JsonResult DeleteAppLogEntry(string machineName)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Same connection check as GetAppLog, so no delete is sent to the server service
                // when the connection string comes back empty.
                var connectionString = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000);

                if (connectionString == string.Empty)
                {
                    return Json(JsonResponseFactory.ErrorResponse("Es konnte keine Verbindung zur VCS-Datenbank hergestellt werden.\nBitte prüfen Sie, ob Sie eine Verbindung konfiguriert haben und ob diese funktioniert."));
                }

                var response = _serverAppToServerSvc.DeleteAppLogEntry(machineName);

                return Json(JsonResponseFactory.SuccessResponse(response));
            });
        }

        public ActionResult Tools()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetReloadedServicesInfo(int waitTime)
        {
            // A zero wait time becomes 1 before discovery runs; other values, negatives included,
            // pass through unchanged.
            if (waitTime == 0)
            {
                waitTime = 1;
            }

            var result = _discovery.GetWcfServicesInfo(waitTime).ToArray();

            var treeNodes = GetTreeNodesByHost(result);

            return Json(treeNodes);
        }

        [HttpPost]
        public JsonResult GetCachedJsonServicesInfo(int sortBy, int waitTime)
        {
            var result = _discovery.GetCachedWcfServicesInfo(waitTime).ToArray();

            // These prefixed, shortened strings feed only the sortBy 1 and 2 groupings; the
            // default case formats its own text from the raw result.
            var serviceInfos = result.Select(x => new SYRATO.SELLEZO.SharedContracts_.DataContracts.ServiceInfo()
            {
                EndpointAddress = "Host: " + GetHostIp(x.EndpointAddress),
                ContractTypeName = "Contract: " + GetContractTypeInterface(x.ContractTypeName),
                Scope = "Scope: " + GetCleanScope(x.Scope)
            });

            var treeNodeList = new List<TreeNode>();

            IEnumerable<TreeNode> nodes;

            // sortBy 1 builds contract → host → scope, sortBy 2 builds scope → contract → host,
            // and any other value groups by host.
            switch (sortBy)
            {
                case 1:
                    var keyValuePairs1 = GetKeyValuePairs(serviceInfos, serviceinfo => serviceinfo.ContractTypeName, info => new Values() { ValueKey = info.EndpointAddress, SubValue = info.Scope });
                    nodes = BuildTreeNodesFromKeyValuePairs(keyValuePairs1);
                    break;

                case 2:
                    var keyValuePairs2 = GetKeyValuePairs(serviceInfos, serviceinfo => serviceinfo.Scope, info => new Values() { ValueKey = info.ContractTypeName, SubValue = info.EndpointAddress });
                    nodes = BuildTreeNodesFromKeyValuePairs(keyValuePairs2);
                    break;

                default:
                    // GetTreeNodesByHost parses endpoint addresses with Uri itself, so it is given
                    // the raw result rather than the "Host: " prefixed strings.
                    nodes = GetTreeNodesByHost(result);
                    break;
            }

            treeNodeList.AddRange(nodes);

            return Json(treeNodeList);
        }

        [HttpGet]
        public JsonResult GetEtiConnections()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var pcsMobileEtiConnections = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnectionsByAppId(9950);

                // A null reply from the service becomes an empty list, so the client always
                // receives a JSON array.
                var etiConnections = pcsMobileEtiConnections?.ToList() ?? new List<SYRATO.ConnectionInfoServiceShared.DataContracts.ConnectionInfo>(0);

                // AllowGet is needed because this action answers GET requests, and MVC's
                // JsonResult refuses GET unless it is allowed explicitly.
                return Json(etiConnections, JsonRequestBehavior.AllowGet);
            });
        }

        /// <summary>
        /// Groups the infos by the chosen key and maps each member through valuesFunc. ToArray
        /// forces each group's values so later nested grouping does not re-run the selectors.
        /// Example: two infos with contract "Contract: IA" and hosts h1 and h2 give one pair, Key
        /// "Contract: IA", with two Values.
        /// </summary>
        private IEnumerable<GroupByKeyValuePair> GetKeyValuePairs(IEnumerable<SYRATO.SELLEZO.SharedContracts_.DataContracts.ServiceInfo> serviceInfos, Func<SYRATO.SELLEZO.SharedContracts_.DataContracts.ServiceInfo, string> groupByKeyFunc, Func<SYRATO.SELLEZO.SharedContracts_.DataContracts.ServiceInfo, Values> valuesFunc)
        {
            return serviceInfos
                .GroupBy(groupByKeyFunc, (g, v) => new GroupByKeyValuePair { Key = g, Values = v.Select(valuesFunc).ToArray() })
                .ToArray();
        }

        private IEnumerable<TreeNode> BuildTreeNodesFromKeyValuePairs(IEnumerable<GroupByKeyValuePair> groupedByKeyValuePairs)
        {
            return groupedByKeyValuePairs.Select(x =>
            {
                // Second-level grouping by ValueKey inside one top-level key. For values (h1,s1),
                // (h1,s2), (h2,s1) this yields h1 with leaves s1 and s2, and h2 with leaf s1.
                // Duplicate SubValues under one ValueKey stay as separate leaves.
                var test = x.Values
                .GroupBy(
                    z => z.ValueKey,
                    (k, v) => new { Text = k, Nodes = v.Select(t => t.SubValue) });

                // selectable is never set here, so every node is serialized with its default
                // false. The inner nodes sequences stay lazy until the JSON result enumerates
                // them.
                return new TreeNode
                {
                    text = x.Key,
                    nodes = test
                        .Select(d => new TreeNode
                        {
                            text = d.Text,
                            nodes = d.Nodes.Select(r => new TreeNode
                            {
                                text = r
                            })
                        })
                };
            })
            .ToList();
        }

        private IEnumerable<TreeNode> GetTreeNodesByHost(IEnumerable<SYRATO.SELLEZO.SharedContracts_.DataContracts.ServiceInfo> wcfServicesInfo)
        {
            return wcfServicesInfo.Select(x => new
            {
                HostIp = GetHostIp(x.EndpointAddress),
                EndpointInfo = GetEndpointInfo(x.EndpointAddress),
                Contract = "Contract: " + GetContractTypeInterface(x.ContractTypeName),
                CleanScope = "Scope: " + GetCleanScope(x.Scope)
            })
                .GroupBy(
                x => x.HostIp,
                (k, v) => new { HostIp = k, Values = v.Select(z => new { z.Contract, z.EndpointInfo, z.CleanScope }) })
                .ToArray()
                .Select(x => new TreeNode
                {
                    text = x.HostIp,
                    nodes = x.Values.Select(y =>
                    {
                        var contentTexts = new List<string>();

                        if (y.Contract != null)
                        {
                            var content = y.Contract;
                            contentTexts.Add(content);
                        }

                        if (y.CleanScope != null)
                        {
                            var content = y.CleanScope;
                            contentTexts.Add(content);
                        }

                        return new TreeNode
                        {
                            text = y.EndpointInfo,
                            nodes = contentTexts.Select(c => new TreeNode { text = c })
                        };
                    })
                })
                .ToList();
        }

        private string GetCleanScope(string scope)
        {
            // Null or empty scopes are shown as "No Scope" instead of being parsed.
            if (string.IsNullOrEmpty(scope))
            {
                return "No Scope";
            }

            var regex = new Regex(@"(http:\/\/.+)", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            var scopeHostMatch = regex.Match(scope).Groups[0].ToString();

            if (string.IsNullOrWhiteSpace(scopeHostMatch))
            {
                // Scopes without an http part fall back to the text after the last colon. For
                // example, "urn:x:printing" gives "printing", and a scope with no colon gives an
                // empty string.
                return GetContractTypeInterface(scope);
            }

            var uri = new Uri(scopeHostMatch);

            return uri.Host;
        }

        private string GetContractTypeInterface(string contractTypeName)
        {
            var regex = new Regex(@":([^:\/]+)$");
            return regex.Match(contractTypeName).Groups[1].ToString();
        }

        private string GetEndpointInfo(string endpointAddress)
        {
            // The Uri supplies port and path, but the scheme is cut from the raw string by the
            // regex below.
            var uri = new Uri(endpointAddress);

            var port = uri.Port;

            var localPath = uri.LocalPath;

            var regex = new Regex(@"^([^:\/]+):");

            var scheme = regex.Match(endpointAddress).Groups[1].ToString();

            return $"{scheme} | {port} | {localPath} ";
        }

        private string GetHostIp(string endpointAddress)
        {
            // Returns whatever host the address holds, a name such as "localhost" or an IP,
            // without resolving it.
            var uri = new Uri(endpointAddress);

            return uri.Host;
        }

        /// <summary>
        /// Carries no HttpPost attribute, so it also answers GET, which the AllowGet below permits
        /// for the JSON reply.
        /// </summary>
        public JsonResult ConvertIpAddressToHostname(string ipAddress)
        {
            var name = GetHostName(ipAddress);

            return Json(name, JsonRequestBehavior.AllowGet);
        }

        public JsonResult ConvertHostnameToIpAddress(string hostname)
        {
            var ip = GetIpFromName(hostname.Trim());

            return Json(ip, JsonRequestBehavior.AllowGet);
        }

        private string GetHostName(string ipAddress)
        {
            try
            {
                // Passing an IP address makes Dns.GetHostEntry do a reverse lookup. A
                // SocketException, such as an unknown address, is answered with a readable message
                // instead of a host name.
                var hostEntry = Dns.GetHostEntry(ipAddress.Trim());

                if (hostEntry != null)
                {
                    return hostEntry.HostName;
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                _log.Trace(m => m("Fehler: Die angegebene IP-Adresse ist unbekannt."), ex);

                return "Die angegebene IP-Adresse ist unbekannt.";
            }

            return null;
        }

        private IEnumerable<string> GetIpFromName(string hostname)
        {
            try
            {
                // Returns every resolved address as text. Any exception is turned into a
                // one-element array holding a message, so the caller always gets an array.
                return Dns.GetHostAddresses(hostname).Select(hostAddress => hostAddress.ToString()).ToArray();
            }
            catch (Exception)
            {
                return new[] { "Der angegebene Hostname ist unbekannt." };
            }
        }

        [HttpPost]
        public JsonResult Ping(string host)
        {
            try
            {
                host = host.Trim();

                var ping = new Ping();

                // The second argument is the timeout in milliseconds.
                var reply = ping.Send(host, 128);

                if (reply != null)
                {
                    var roundTripTime = reply.RoundtripTime.ToString() + "ms";

                    // Replies faster than one millisecond report 0, which is shown as "<1ms".
                    if (roundTripTime == "0ms")
                    {
                        roundTripTime = "<1ms";
                    }

                    // The TTL in this text is the fixed value 128 and is not read from the reply.
                    var result = $"Ping an {host}: Status = {reply.Status}, Bytes = {reply.Buffer.Length}, Zeit = {roundTripTime}, TTL = 128";

                    return Json(result);
                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Der Ping konnte nicht erfolgreich ausgeführt werden."), ex);

                // Any failure, such as an unresolvable host or a null host, is logged at trace
                // level and answered with a JSON null.
                return Json(null);
            }

            return null;
        }
    }

    /// <summary>
    /// One entry inside a GroupByKeyValuePair: ValueKey becomes the middle tree level and SubValue
    /// a leaf under it.
    /// </summary>
    internal class Values
    {
        public string SubValue { get; set; }
        public string ValueKey { get; set; }
    }

    /// <summary>
    /// A top-level grouping produced by GetKeyValuePairs and consumed by
    /// BuildTreeNodesFromKeyValuePairs.
    /// </summary>
    internal class GroupByKeyValuePair
    {
        public string Key { get; set; }
        public IEnumerable<Values> Values { get; set; }
    }

    /// <summary>
    /// Nested node sent to the browser as JSON; the lower-case property names are serialized as the
    /// JSON keys text, selectable and nodes.
    /// </summary>
    internal class TreeNode
    {
        public string text { get; set; }
        public bool selectable { get; set; }
        public IEnumerable<TreeNode> nodes { get; set; }
    }
}
