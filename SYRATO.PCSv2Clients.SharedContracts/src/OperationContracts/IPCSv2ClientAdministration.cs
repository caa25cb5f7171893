using System.ServiceModel;

namespace SYRATO.PCSv2Clients.SharedContracts.OperationContracts
{
    /// <summary>
    /// Write operations sit in their own contract, apart from the read operations of IPCSv2Client.
    /// Update and Delete take the whole contract rather than a key; the documented identifiers are
    /// AppId with AppVersion for AppConfiguration and Name for CommonConfiguration.
    /// </summary>
    [ServiceContract]
    public interface IPCSv2ClientAdministration
    {
        /// <summary>
        /// Adds the application configuration.
        /// </summary>
        /// <param name="appConfiguration">The application configuration.</param>
        [OperationContract]
        void AddAppConfiguration(AppConfiguration appConfiguration);

        /// <summary>
        /// Updates the application configuration.
        /// </summary>
        /// <param name="appConfiguration">The application configuration.</param>
        [OperationContract]
        void UpdateAppConfiguration(AppConfiguration appConfiguration);

        /// <summary>
        /// Deletes the application configuration.
        /// </summary>
        /// <param name="appConfiguration">The application configuration.</param>
        [OperationContract]
        void DeleteAppConfiguration(AppConfiguration appConfiguration);

        /// <summary>
        /// Adds the common configuration.
        /// </summary>
        /// <param name="commonConfiguration">The common configuration.</param>
        [OperationContract]
        void AddCommonConfiguration(CommonConfiguration commonConfiguration);

        /// <summary>
        /// Updates the common configuration.
        /// </summary>
        /// <param name="commonConfiguration">The common configuration.</param>
        [OperationContract]
        void UpdateCommonConfiguration(CommonConfiguration commonConfiguration);

        /// <summary>
        /// Deletes the common configuration.
        /// </summary>
        /// <param name="commonConfiguration">The common configuration.</param>
        [OperationContract]
        void DeleteCommonConfiguration(CommonConfiguration commonConfiguration);
    }
}
