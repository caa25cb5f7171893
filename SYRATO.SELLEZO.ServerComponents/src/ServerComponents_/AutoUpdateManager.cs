using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Newtonsoft.Json;
using RestSharp;
using Version = System.Version;

namespace SYRATO.SELLEZO.ServerComponents_
{
    public class AutoUpdateManager : IAutoUpdateManager
    {
        private readonly IFileStore _fileStore;
        private readonly IEvsaNex _evsaNex;
        private readonly IConfigReader _configReader;
        private readonly ILog _log = LogManager.GetLogger<AutoUpdateManager>();
        /// <summary>
        /// Cleared for ten hours after a failed client download, so a broken portal is not hit on
        /// every call; a delayed continuation sets it back to true.
        /// </summary>
        private bool _shouldDownloadClient = true;
        public Version CurrentServerVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version;

        public AutoUpdateManager(IFileStore fileStore, IEvsaNex evsaNex, IConfigReader configReader)
        {
            _fileStore = fileStore;
            _evsaNex = evsaNex;
            _configReader = configReader;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so CheckForNewVersion
            // can replace NewestVersions while other members read it; the property is swapped as a
            // whole object and never partly changed.
            var newVersionArrivedTimer = new Timer(TimeSpan.FromDays(1).TotalMilliseconds);
            newVersionArrivedTimer.Elapsed += (sender, args) =>
            {
                CheckForNewVersion();
            };
            newVersionArrivedTimer.Start();
            // This first check runs synchronously, so NewestVersions is set before the constructor
            // returns; the download methods read NewestVersions.Client and NewestVersions.Server
            // without a null check and rely on that.
            CheckForNewVersion();
        }

        public event NewVersionArrived NewVersionArrivedEvent;
        public FileInformationDto LastDownloadedClientVersion { get; private set; }
        public ClientAndServerVersion NewestVersions { get; private set; }

        public FileInformationDto DownloadNewestServer()
        {
            return DownloadAndSaveSetup("DownloadServer");
        }

        public void DownloadNewSellezoClientSetupToThisInstanceFileStore()
        {
            var currentClientInStore = _fileStore.GetNewestSellezoClientInStore();
            if (currentClientInStore == null || NewestVersions.Client.AsSystemDotVersion() > currentClientInStore.FileVersionComputed)
            {
                GetNewestClient();
            }
        }

        public void DownloadNewSellezoServerSetupToThisInstanceFileStore()
        {
            var currentServerInStore = _fileStore.GetNewestSellezoServerInStore();
            if (currentServerInStore == null || NewestVersions.Server.AsSystemDotVersion() > currentServerInStore.FileVersionComputed)
            {
                DownloadNewestServer();
            }
        }

        private FileInformationDto GetNewestClient()
        {
            var onlineVersion = NewestVersions.Client.AsSystemDotVersion();
            var lastDownloadedVersion = LastDownloadedClientVersion?.FileVersionComputed;
            var isDownloadPermitted = onlineVersion != new Version(0, 0, 0, 0);
            if (_shouldDownloadClient && isDownloadPermitted)
            {
                // LastDownloadedClientVersion guards against downloading the same online version
                // twice in this process, even if the file store check above would allow it.
                if (lastDownloadedVersion == null || lastDownloadedVersion < onlineVersion)
                {
                    var sellezoClient = DownloadAndSaveSetup("DownloadClient");
                    if (sellezoClient == null)
                    {
                        _shouldDownloadClient = false;
                        // The delay task is not awaited; after ten hours it only resets the flag,
                        // and until then GetNewestClient returns the last result without
                        // contacting the portal.
                        Task.Delay(TimeSpan.FromHours(10))
                            .ContinueWith(task => _shouldDownloadClient = true);
                    }
                    // On failure this stores null, so the next permitted call sees no previous
                    // download and tries again.
                    LastDownloadedClientVersion = sellezoClient;
                    return LastDownloadedClientVersion;
                }
            }

            return LastDownloadedClientVersion;
        }

        private void CheckForNewVersion()
        {
            _log.Trace(m => m(nameof(CheckForNewVersion)));
            try
            {              
                var client = new RestClient(_configReader.SellezoDownloadPortalAddress);
                var request = new RestRequest("GetNewestClientAndServerVersion") {Method = Method.GET};
                request.AddParameter("osaId", _evsaNex.OsaId);
                request.AddParameter("sellezoId", _evsaNex.SellezoId);

                var response = client.Execute(request);
                if (response.ResponseStatus == ResponseStatus.Completed)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        _log.Trace(
                            m => m("Die automatische Aktualisierung wurde nicht freigeschalten."));

                        NewestVersions = new ClientAndServerVersion() { Client = new SerializableVersion(0, 0, 0, 0), Server =  new SerializableVersion(0, 0, 0, 0)};
                        return;
                    }

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                      
                        var onlineVersions = JsonConvert.DeserializeObject<ClientAndServerVersion>(response.Content);
                        NewestVersions = onlineVersions;
                        // Only the server version is compared with the running assembly; a newer
                        // client alone raises no event.
                        if (onlineVersions.Server.AsSystemDotVersion() > CurrentServerVersion)
                        {
                            _log.Trace(m => m("Die online abgefragte Version ist neuer als die momentan laufende. Version: {0}", onlineVersions.Server.AsSystemDotVersion()));
                            RaiseNewerVersionArrivedEvent();
                        }
                        return;
                    }
                }

                _log.Warn(m =>
                          m("Kommunikation mit SELLEZODownloadPortal ist fehlgeschlagen. ResponseStatus: {0}, StatusCode: {1}",  response.ResponseStatus, response.StatusCode),
                    response.ErrorException);

                NewestVersions = new ClientAndServerVersion { Client = new SerializableVersion(0, 0, 0, 0), Server = new SerializableVersion(0, 0, 0, 0) };
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("{0} nicht erfolgreich.", nameof(CheckForNewVersion)),
                    ex);

                NewestVersions = new ClientAndServerVersion { Client = new SerializableVersion(0, 0, 0, 0), Server = new SerializableVersion(0, 0, 0, 0) };
            }
        }

        private FileInformationDto DownloadAndSaveSetup(string actionName)
        {
            try
            {
                var memoryStream = new MemoryStream();
                var client = new RestClient(_configReader.SellezoDownloadPortalAddress);
                var request = new RestRequest(actionName)
                {
                    Method = Method.GET,
                    ResponseWriter = stream => stream.CopyTo(memoryStream)
                };
                request.AddParameter("osaId", _evsaNex.OsaId);
                request.AddParameter("sellezoId", _evsaNex.SellezoId);
                var response = client.Execute(request);

                if (response.ResponseStatus == ResponseStatus.Completed)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        _log.Trace(
                            m => m("Der Download für die automatische Aktualisierung wurde nicht freigeschalten."));

                        return null;
                    }

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The buffered file goes to the file store first; the returned id links it
                        // to the file information created below.
                        var fileId = _fileStore.Upload(memoryStream);
                        memoryStream.Close();
                        // Single throws when the header is missing or appears more than once; the
                        // catch below then turns that into a null result.
                        var header = response.Headers.Single(x => x.Name == "Content-Disposition");
                        // Takes everything after "filename=", e.g. "attachment;
                        // filename=Setup.exe" gives "Setup.exe", used as both file name and alias.
                        var filename = new Regex("attachment; filename=(.*)").Match(header.Value.ToString()).Groups[1].Value;
                        var fileInformation = new SimpleFileInformation
                        {
                            Id = fileId,
                            FileName = filename,
                            Alias = filename,
                            Parameters = "/s",
                            IsUploadManually = false
                        };
                        // The file information returned by the store, not the local
                        // SimpleFileInformation, is what callers and LastDownloadedClientVersion
                        // receive.
                        var addedFile = _fileStore.AddOrUpdateFileInformation(fileInformation);

                        return addedFile;
                    }
                }

                _log.Warn(m =>
                          m("Downloadversuch vom SELLEZODownloadPortal ist fehlgeschlagen. ResponseStatus: {0}, StatusCode: {1}", response.ResponseStatus, response.StatusCode),
                    response.ErrorException);
                return null;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("{0} nicht erfolgreich.", nameof(DownloadAndSaveSetup)), ex);
                return null;
            }
        }

        private void RaiseNewerVersionArrivedEvent()
        {
            NewVersionArrivedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
