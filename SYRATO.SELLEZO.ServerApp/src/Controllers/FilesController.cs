/*
 * Exposes the server's file and setup store to the web UI as JSON, views and file streams,
 * delegating every lookup, update, download and removal to the injected server service. Update
 * listings turn each file into one row per product it covers, then keep the highest version per
 * group. Setup downloads share a static list of pending setup ids guarded by one lock, so each id
 * is reserved before its download starts and released afterwards; concurrent requests for a
 * reserved id return at once. The server-update-ready flag is cached for 90 minutes.
 */
using Common.Logging;

using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Mvc;

using AutoMapper;

using SYRATO.SELLEZO.SharedContracts_.DataContracts;

using LazyCache;

using MoreLinq;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    [NoCache]
    [Authorize]
    public class FilesController : SyratoBaseController
    {
        private readonly IMapper _mapper;
        private readonly ILog _log = LogManager.GetLogger<FilesController>();
        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        private readonly IAppCache _lazyCache;

        public FilesController(IServerAppToServerSvc serverAppToServerSvc,
                               IMapper mapper,
                               IAppCache lazyCache)
        {
            _mapper = mapper;
            _lazyCache = lazyCache;
            _serverAppToServerSvc = serverAppToServerSvc;
        }
        
        public ActionResult Index()
        {
            return View();
        }

        public FileResult DownloadSetupToLocal(Guid guid)
        {
            // First throws when no file has this id, so an unknown guid fails before any stream is
            // opened.
            var fileInformation = _serverAppToServerSvc.GetFiles().First(x => x.Id == guid);
            var stream = _serverAppToServerSvc.DownloadFile(guid);
            // Passing a download name makes MVC send the stream as an attachment named after the
            // stored file.
            return File(stream, "application/octet-stream", fileInformation.FileName);
        }
        
        public ActionResult GetFiles()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The computed version is sent as a string, and the rows are wrapped in a data
                // property.
                var res = _serverAppToServerSvc.GetFiles().Select(x => new { x.Id, x.Alias, x.FileName, x.CompanyName, FileVersion = x.FileVersionComputed.ToString(), x.Parameters, x.SyratoProducts });
                // AllowGet is required because MVC refuses JSON results on GET requests by
                // default.
                return Json(new { data = res }, JsonRequestBehavior.AllowGet);
            });
        }

        public ActionResult Details(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                // A blank id is rejected here; any other id that is not a GUID makes Guid.Parse
                // throw.
                return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.BadRequest);
            }

            var serverFile = _serverAppToServerSvc.GetFiles().FirstOrDefault(x => x.Id == Guid.Parse(id));
            var model = _mapper.Map<FileInformationViewModel>(serverFile);

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public HttpStatusCodeResult Save([Bind(Include = "Id,Alias,Parameters")] FileInformationViewModel file)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    var fileInformation = _mapper.Map<FileInformationDto>(file);
                    _serverAppToServerSvc.UpdateFileInformation(fileInformation);
                }

                return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.OK, "Änderungen wurden gespeichert.");
            }
            catch (Exception ex)
            {
                // Any failure in mapping or updating is reported as status 500 carrying the
                // exception message.
                return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public HttpStatusCodeResult Delete(string id)
        {
            try
            {
                // An unparseable id gets status 400 instead of reaching the service.
                if (!Guid.TryParse(id, out var fileId))
                {
                    return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.BadRequest);
                }

                _serverAppToServerSvc.RemoveFileInformation(fileId);

                return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        public void GetClientUpdateReady(string machineName)
        {
            _serverAppToServerSvc.CheckClientUpdateReadyStatus(machineName);
        }

        [AllowAnonymous]
        public ActionResult GetServerUpdateReady()
        {
            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                // The fixed key means every caller shares one cached result; only a cache miss
                // calls the service, so the measured time is near zero on a hit.
                var res = _lazyCache.GetOrAdd("GetServerUpdateReady", () => _serverAppToServerSvc.CheckServerUpdateReadyStatus(), TimeSpan.FromMinutes(90));
                stopwatch.Stop();

                long stopwatchElapsedMilliseconds = stopwatch.ElapsedMilliseconds;
                _log.Trace(m => m("GetServerUpdateReady FileController hat '{0}' Millisekunden benötigt", stopwatchElapsedMilliseconds));

                return Json(new
                {
                    Success = true,
                    ServerUpdateReady = res
                });
            }
            catch (Exception)
            {
                return Json(new
                {
                    Success = false
                });
            }
        }
        
        [AllowAnonymous]
        public ActionResult GetUpdates()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Each file yields one row per product it lists, rows are grouped by product name,
                // and the highest version wins per product. Example: file A version 1.2 for
                // products X and Y, file B version 1.10 for X only; X keeps B because Version
                // compares 1.10 above 1.2 numerically, and Y keeps A.
                var updates = _serverAppToServerSvc.GetAvailableUpdates()
                                                   .SelectMany(file => file.SyratoProducts.Select(y => new GetUpdatesDto
                                                   {
                                                       ProductName = y,
                                                       Id = file.Id,
                                                       Alias = file.Alias,
                                                       FileVersion = file.FileVersionComputed.ToString(),
                                                       Products = GetProductsText(file.SyratoProducts),
                                                       Size = GetFileSize(file.Size)
                                                   }))
                                                   .GroupBy(x => x.ProductName)
                                                   .Select(x => x.MaxBy(y => new Version(y.FileVersion)).FirstOrDefault())
                                                   .ToArray();

                return Json(updates, JsonRequestBehavior.AllowGet);
            });
        }

        public ActionResult GetUpdatesByProduct()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Groups by the joined product text instead of by single product, so only files
                // with the same product list compete; a file listing two products adds two
                // identical-text rows to its group, and the tie is resolved by FirstOrDefault.
                var updates = _serverAppToServerSvc.GetAvailableUpdates()
                    .SelectMany(file => file.SyratoProducts.Select(y => new GetUpdatesDto
                    {
                        ProductName = y,
                        Id = file.Id,
                        Alias = file.Alias,
                        FileVersion = file.FileVersionComputed.ToString(),
                        Products = GetProductsText(file.SyratoProducts),
                        Size = GetFileSize(file.Size)
                    }))
                    .GroupBy(x => x.Products)
                    .Select(x => x.MaxBy(y => new Version(y.FileVersion)).FirstOrDefault())
                    .ToArray();

                return Json(updates, JsonRequestBehavior.AllowGet);
            });
        }

        private string GetFileSize(long fileSize)
        {
            // Divides by 1,000,000 in decimal and formats with two decimals, e.g. 2500000 bytes
            // gives "2.50 MB" (the separator follows the current culture).
            return ((decimal)fileSize / 1000000).ToString("F") + " MB";
        }

        private string GetProductsText(IEnumerable<string> syratoProducts)
        {
            // Reuses the sequence when it is already an array, so it is enumerated at most once.
            var syratoProds = syratoProducts is string[] enumerable ? enumerable : syratoProducts.ToArray();

            if (!syratoProds.Any())
            {
                // An empty product list gives an empty string.
                return string.Empty;
            }

            return string.Join(", ", syratoProds);
        }

        [AllowAnonymous]
        public FileResult Download(string filename)
        {
            throw new InvalidOperationException("Method Deprecated");
        }

        [HttpPost]
        public JsonResult GetUserSessionsOfFile(string fileId)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var sessions = _serverAppToServerSvc.GetUserSessionsOfFile(Guid.Parse(fileId)).ToArray();

                // The sessions property appears in the response only when the file has sessions;
                // both branches report success.
                if (sessions.Any())
                {
                    return Json(new
                                {
                                    success = true,
                                    sessions
                                });
                }

                return Json(new
                            {
                                success = true
                            });
            });
        }

        /// <summary>
        /// Static, so the reserved setup ids are shared by all requests and controller instances;
        /// every read or write of the list goes through DownloadLocker in the download actions.
        /// </summary>
        private static readonly List<Guid> PendingDownloads = new List<Guid>();
        private static readonly Object DownloadLocker = new Object();

        [AllowAnonymous]
        [HttpPost]
        public JsonResult GetSetupOffers(bool allSetups)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var setupOffers = _serverAppToServerSvc.GetSetupOffers(allSetups);

                return Json(new
                {
                    data = setupOffers
                });
            });
        }

        [HttpPost]
        public JsonResult DownloadSetup(Guid id)
        {
            lock (DownloadLocker)
            {
                // Checking and adding under one lock means two concurrent requests for the same id
                // cannot both start a download; the second gets an empty object.
                if (PendingDownloads.Any(x => x == id))
                {
                    return Json(new { });
                }

                PendingDownloads.Add(id);
            }

            return SharedControllerMethods.TryExecuteFinally(
                                                        () =>
                                                        {
                                                            _serverAppToServerSvc.DownloadSetup(id);
                                                            return Json(new { });
                                                        },
                                                        () => { lock (DownloadLocker) PendingDownloads.Remove(id); }
                                                        );
        }

        [AllowAnonymous]
        [HttpPost]
        public JsonResult DownloadAllSetups(bool allSetups)
        {
            List<ProductSetupInformation> newDownloads;

            lock (DownloadLocker)
            {
                // Filtering and reserving happen inside one lock, so a setup already being
                // downloaded by another request is skipped, and no other request can claim the
                // ones picked here.
                newDownloads = _serverAppToServerSvc.GetSetupOffers(allSetups)
                                                .Where(setup => !PendingDownloads.Any(pending => pending == setup.SetupId))
                                                .ToList();

                if (!newDownloads.Any())
                {
                    return Json(new { });
                }

                newDownloads.ForEach(x =>
                {
                    PendingDownloads.Add(x.SetupId);
                });
            }

            // Downloads run one after another outside the lock, so other requests are not blocked
            // while they run; each id is released after its own download, whether it succeeded or
            // threw.
            newDownloads.ForEach(x =>
            {
                try
                {
                    _serverAppToServerSvc.DownloadSetup(x.SetupId);
                }
                finally
                {
                    lock (DownloadLocker) PendingDownloads.Remove(x.SetupId);
                }
            });

            return Json(new { });
        }

        [AllowAnonymous]
        [HttpPost]
        public ActionResult GetPendingDownloads()
        {
            // Returns the ids reserved at this moment.
            return Json(new { PendingDownloads });
        }
    }

    /// <summary>
    /// One row of the update listing: a single product with the file that currently supplies it.
    /// </summary>
    public class GetUpdatesDto
    {
        public string ProductName { get; set; }
        public Guid Id { get; set; }
        public string Alias { get; set; }
        public string FileVersion { get; set; }
        /// <summary>
        /// Comma-separated list of all products the file covers; GetUpdatesByProduct groups on this
        /// text.
        /// </summary>
        public string Products { get; set; }
        public string Size { get; set; }
    }
}
