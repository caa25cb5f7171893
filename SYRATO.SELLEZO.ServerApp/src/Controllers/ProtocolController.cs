/*
 * Serves the protocol of client status entries read from the server service. It offers a page
 * view, JSON feeds (the latest entry per machine, the full list, or one machine's entries), a
 * clear action and a plain-text export of today's installations. Every read calls
 * GetProtocolEntries again and maps the results to ProtocolEntryViewModel through the injected
 * AutoMapper instance. The controller keeps no state beyond the service and the mapper. The JSON
 * actions run their work inside SharedControllerMethods.TryExecute and return an object with
 * success and responseText.
 */
using AutoMapper;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    [NoCache]
    [Authorize]
    public class ProtocolController : SyratoBaseController
    {
        private readonly IMapper _mapper;
        private readonly IServerAppToServerSvc _serverAppToServerSvc;

        public ProtocolController(IServerAppToServerSvc serverAppToServerSvc, IMapper mapper)
        {
            _mapper = mapper;
            _serverAppToServerSvc = serverAppToServerSvc;
        }

        // GET: Protocol
        public ActionResult Index()
        {
            // Get all protocol entries without grouping
            var protocolData = _serverAppToServerSvc.GetProtocolEntries();
            
            // Map to view model for display
            var protocolEntries = _mapper.Map<System.Collections.Generic.IEnumerable<ProtocolEntryViewModel>>(protocolData);
            
            var model = new ProtocolViewModel
            {
                ProtocolEntries = protocolEntries
            };

            return View(model);
        }

        /// <summary>
        /// Reports the outcome only through the status code. It returns 200 once ClearProtocol
        /// returns, or 500 with the exception message as the status description.
        /// </summary>
        [HttpPost]
        public HttpStatusCodeResult Clear()
        {
            try
            {
                _serverAppToServerSvc.ClearProtocol();
                return new HttpStatusCodeResult(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, ex.Message);
            }

        }


        /// <summary>
        /// Returns one row per machine, built from that machine's newest entry that passes the
        /// filter.
        /// </summary>
        [HttpPost]
        public JsonResult GetProtocol()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The status filter runs before grouping. So a machine whose newest entry is Off
                // falls back to its latest remaining entry, or vanishes if none remains. For
                // example, Installed at 09:00 and Off at 10:00 gives one Installed 09:00 row.
                var protocolData = _serverAppToServerSvc.GetProtocolEntries()
                        .Where(x =>
                            x.Status != SharedContracts_.DataContracts.ClientStatus.Unknown &&
                            x.Status != SharedContracts_.DataContracts.ClientStatus.Off &&
                            x.Status != SharedContracts_.DataContracts.ClientStatus.NotOnSms
                            ) //Keine Workstations anzeigen die offline sind oder vom offline-Server gesetzt werden
                        .GroupBy(
                            x => x.MachineName, // Group by MachineName
                            (k, v) =>
                            {
                                // GroupBy never yields an empty group, so First cannot fail here.
                                // Entries with a null TimeStamp sort below dated ones in
                                // descending order, so they win only when every entry of the
                                // machine lacks a date.
                                var latestEntry = v.OrderByDescending(x => x.TimeStamp).First();
                                return new SharedContracts_.DataContracts.ProtocolDto
                                {
                                    MachineName = k,
                                    TimeStamp = latestEntry.TimeStamp,
                                    Status = latestEntry.Status,
                                    ProcessName = latestEntry.ProcessName 
                                };
                            }
                        );

                // Convert to a list to materialize the query
                var protocolEntries = _mapper.Map<System.Collections.Generic.IEnumerable<ProtocolEntryViewModel>>(protocolData).ToList();

                return Json(new { success = true, responseText = protocolEntries });
            });
        }

        /// <summary>
        /// Returns the same response shape as GetProtocol, but with every entry, unfiltered and
        /// ungrouped.
        /// </summary>
        [HttpPost]
        public JsonResult GetFullProtocol()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var protocolData = _serverAppToServerSvc.GetProtocolEntries();
                var protocolEntries = _mapper.Map<System.Collections.Generic.IEnumerable<ProtocolEntryViewModel>>(protocolData).ToList();

                return Json(new { success = true, responseText = protocolEntries });
            });
        }

        [HttpPost]
        public JsonResult GetClientProtocol(string machineName)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Uses an exact, case-sensitive string comparison. A machine name with no entries
                // still returns success with an empty list.
                var protocolData = _serverAppToServerSvc.GetProtocolEntries().Where(x => x.MachineName == machineName);
                var protocolEntries = _mapper.Map<System.Collections.Generic.IEnumerable<ProtocolEntryViewModel>>(protocolData).ToList();
                return Json(new { success = true, responseText = protocolEntries });
            });
        }

        /// <summary>
        /// Unlike the JSON actions, this is not restricted to POST. It builds the text report on
        /// each request from the current protocol.
        /// </summary>
        public ActionResult Export()
        {
            // Compares against the server's local date. Entries with a null TimeStamp drop out,
            // since a null Date never equals today.
            var protocolEntries = _serverAppToServerSvc.GetProtocolEntries()
                .Where(p => p.Status == SharedContracts_.DataContracts.ClientStatus.Installed)
                .Where(p => p.TimeStamp?.Date == DateTime.Now.Date)
                .GroupBy(
                    p => p.MachineName,
                    (k, v) =>
                        new
                        {
                            MachineName = k,
                            CompletedInstallations = v
                        }).ToArray();

            var sb = new StringBuilder();

            // The date heading is written once, before the workstation blocks. With no matching
            // entries the result is empty text.
            if (protocolEntries.Any())
                sb.AppendLine(string.Format("Tätigkeiten am {0:d}:", DateTime.Now.Date));

            foreach (var p in protocolEntries)
            {
                    // Workstation lines carry one tab of indentation and their installation lines
                    // two, nesting under the date heading.
                    sb.AppendLine("	- Arbeitsplatz \"" + p.MachineName + "\":");

                foreach (var installation in p.CompletedInstallations)
                {
                    // Times use the current culture's short time pattern. No sort is applied, so
                    // the lines keep the order the service returned.
                    sb.AppendLine("		"+installation.TimeStamp?.ToString("t") + " " + installation.ProcessName + " erfolgreich installiert.");
                }
            }

            return Content(sb.ToString(), "text/plain");
        }
    }
}
