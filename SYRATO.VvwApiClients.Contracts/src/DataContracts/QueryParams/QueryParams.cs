using System;
using System.Collections.Generic;

namespace SYRATO.VvwApiClients.Contracts.DataContracts.QueryParams
{
    /// <summary>
    /// Query parameter for GetWantedProductCompatibleToInstalled.
    /// </summary>
    public class GetWantedProductCompatibleToInstalledParam
    {
        /// <summary>
        /// Customer Id
        /// </summary>
        public CustomerId CustomerId { get; set; }

        /// <summary>
        /// Alle Produkte, die der Kunde nutzen will.
        /// Jeder Eintrag ist die Id einer bekannten Software.
        /// </summary>
        public IEnumerable<Guid> WantedProducts { get; set; }

        /// <summary>
        /// Die bereits installierten Produkte.
        /// </summary>
        public IEnumerable<ReleaseIdentifier> InstalledProducts { get; set; }
    }

    /// <summary>
    /// Query parameter for GetMinimumRequirementsForWantedProducts.
    /// </summary>
    public class GetMinimumRequirementsForWantedProductsParam
    {
        /// <summary>
        /// Was möchte der Kunde installieren?
        /// </summary>
        public IEnumerable<ReleaseIdentifier> WantedProducts { get; set; }

        /// <summary>
        /// System des Kunden, der anfragt
        /// </summary>
        public CustomerId CustomerId { get; set; }
    }

    /// <summary>
    /// Query parameter for FindLatestLatestCompatibleVersions and GetProductReleasesForCustomer.
    /// </summary>
    public class FindLatestLatestCompatibleVersionsParams
    {
        /// <summary>
        /// Die Ids der gewünschten Softwareprodukte.
        /// </summary>
        public IEnumerable<Guid> WantedProducts { get; set; }
        /// <summary>
        /// System des Kunden, der anfragt
        /// </summary>
        public CustomerId CustomerId { get; set; }
    }
}
