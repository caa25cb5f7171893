using System.Collections.Generic;
using System.ServiceModel;

namespace SYRATO.PCSv2Clients.SharedContracts.OperationContracts
{
    /// <summary>
    /// Data related to the SYRATO.PCSv2.Client system.
    /// </summary>
    [ServiceContract]
    public interface IPCSv2Client
    {
        /// <summary>
        /// Retrieves all application configurations.
        /// </summary>
        /// <returns>enumerable application configurations.</returns>
        [OperationContract]
        IEnumerable<AppConfiguration> GetAppConfigurations();

        /// <summary>
        /// Retrieves the specific application specific <see cref="AppConfiguration" />.
        /// </summary>
        /// <param name="appIdAndVersion">application identifier and version pair</param>
        /// <returns>application configuration</returns>
        [OperationContract]
        AppConfiguration GetAppConfiguration(AppIdAndVersion appIdAndVersion);

        /// <summary>
        /// Gets the common configurations.
        /// </summary>
        /// <returns>enumerable of common configurations</returns>
        [OperationContract]
        IEnumerable<CommonConfiguration> GetCommonConfigurations();

        /// <summary>
        /// Gets the common configuration.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>specific common configuration</returns>
        [OperationContract]
        CommonConfiguration GetCommonConfiguration(string name);

        /// <summary>
        /// Gets all products.
        /// </summary>
        /// <returns>enumerable of products but NOT including the database</returns>
        [OperationContract]
        IEnumerable<Product> GetProducts();

        /// <summary>
        /// Gets all permitted connectiontypes.
        /// </summary>
        [OperationContract]
        IEnumerable<ConnectionType> GetConnectionTypes();

        /// <summary>
        /// Gets all permissions.
        /// </summary>
        [OperationContract]
        IEnumerable<Permission> GetPermissions();
    }
}
