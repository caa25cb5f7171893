/*
 * Exposes file download, upload and file-information updates as a service contract by handing each
 * call straight to an injected file store, and adds a ping that reports the host's entry assembly
 * and current time. The store, set once in the constructor, is the only shared state.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;


namespace SYRATO.SELLEZO.ServerService_
{
    /// <summary>
    /// A single instance serves all calls concurrently, so the file store must tolerate parallel
    /// access.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class FileSvc : IFileSvc
    {
        #region Fields

        private readonly IFileStore _fileStore;

        #endregion Fields

        #region Constructors

        public FileSvc(IFileStore fileStore)
        {
            _fileStore = fileStore;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// The stream is returned exactly as the store produces it; this method neither reads nor
        /// closes it.
        /// </summary>
        public Stream Download(Guid id)
        {
            return _fileStore.Download(id);
        }

        /// <summary>
        /// Returns whatever Guid the store produces for the uploaded stream, without reading or
        /// closing the stream here.
        /// </summary>
        public Guid Upload(Stream stream)
        {
            return _fileStore.Upload(stream);
        }

        public FileInformationDto AddOrUpdateFileInformation(SimpleFileInformation fileInformationsParams)
        {
            return _fileStore.AddOrUpdateFileInformation(fileInformationsParams);
        }

        public PingResponse Ping()
        {
            // The entry assembly can be null when hosted without a managed entry point, leaving
            // name and version null.
            var assembly = System.Reflection.Assembly.GetEntryAssembly()?.GetName();
            var serviceMainAssembly = assembly?.Name;
            var version = assembly?.Version.ToString();
            // Timestamp comes from the server's local clock rather than UTC.
            return new PingResponse
            {
                ServiceMainAssembly = serviceMainAssembly,
                Version = version,
                Timestamp = DateTime.Now
            };
        }
        #endregion Public Methods
    }
}
