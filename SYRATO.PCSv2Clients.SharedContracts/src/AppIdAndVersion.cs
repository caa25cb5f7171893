namespace SYRATO.PCSv2Clients.SharedContracts
{
    /// <summary>
    /// Combines an AppId and a Version to be used as key for an database entry.
    /// </summary>
    public class AppIdAndVersion
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppIdAndVersion" /> class.
        /// </summary>
        /// <param name="appId">The application identifier.</param>
        /// <param name="version">The version.</param>
        public AppIdAndVersion(int appId, string version)
        {
            // Both values together form the key, so one application can have several stored
            // configurations, one per AppVersion.
            AppId = appId;
            Version = version;
        }

        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        public int AppId { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public string Version { get; set; }
    }
}
