/*
 * Accepts a manually uploaded file over HTTP and hands it to the file service through named-pipe
 * streaming channels. The stream is uploaded first to obtain an id. A SimpleFileInformation record
 * with that id, the file name, the alias and the parameters is then stored. Both calls use
 * channels from one factory, built lazily per controller instance. Every outcome, failures
 * included, is answered with JSON holding the time, file name, status and result text, so callers
 * read status rather than the HTTP code.
 */
using Common.Logging;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;
using System.IO;
using System.ServiceModel;
using System.Web;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    [NoCache]
    [Authorize]
    public class UploadController : SyratoBaseController
    {
        private readonly ILog _log;
        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        private ChannelFactory<IFileSvc> _fileSvcChannelFactory;

        /// <summary>
        /// Builds the factory on first use and reuses it for later calls on the same instance. The
        /// setter can put another factory in place before that first use.
        /// </summary>
        private ChannelFactory<IFileSvc> FileSvcChannelFactory
        {
            get
            {
                return _fileSvcChannelFactory ??
                       (_fileSvcChannelFactory = ChannelFactoryBuilder.GetPipeStreamingFactory<IFileSvc> (ServiceAddresses.FileServicePipeUri));
            }
            set { _fileSvcChannelFactory = value; }
        }


        public UploadController(IServerAppToServerSvc serverAppToServerSvc)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
            _log = LogManager.GetLogger<UploadController>();
        }

        [HttpPost]
        public JsonResult UploadFile(string alias, string parameters)
        {
            try
            {
                _log.Trace(m => m("Dateiübertragung gestartet. Parameter: {0}, {1}", alias, parameters));

                if (Request.Files.Count == 0)
                {
                    return Json(new { responseText = DateTime.Now.ToString("T"), fileName = "", status = "Error", resultText = "Übertragung fehlerhaft" });
                }

                // Only the first posted file is handled; any others are ignored.
                if (!(Request.Files.Get(0) is HttpPostedFileBase file))
                {
                    return Json(new { responseText = DateTime.Now.ToString("T"), fileName = "", status = "Error", resultText = "Übertragung fehlerhaft" });
                }

                // Keeps only the last path segment, so a client path sent as the name is stripped.
                // Invalid path characters throw and end in the catch block.
                var filename = new FileInfo(file.FileName).Name;

                // This must finish before the metadata is written, because the returned id links
                // the record to the stored content.
                var uploadedFileId = FileSvcChannelFactory.CreateChannel().Execute(x => x.Upload(file.InputStream));

                var info = new SimpleFileInformation
                {
                    Id = uploadedFileId,
                    FileName = filename,
                    Parameters = parameters,
                    Alias = alias,
                    IsUploadManually = true
                };

                FileSvcChannelFactory.CreateChannel().Execute(x => x.AddOrUpdateFileInformation(info));

                return Json(new { responseText = DateTime.Now.ToString("T"), fileName = filename, status = "Success", resultText = "Übertragung erfolgreich" });
            }
            catch (Exception ex)
            {
                // The error is logged with the exception, and its message is also sent back to the
                // client as resultText.
                _log.Error(m => m(ex.Message), ex);
                return Json(new { responseText = DateTime.Now.ToString("T"), fileName = "", status = "Error", resultText = ex.Message });
            }
        }
    }
}
