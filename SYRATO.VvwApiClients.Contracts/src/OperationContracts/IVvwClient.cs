using System;
using System.Collections.Generic;
using SYRATO.VvwApiClients.Contracts.DataContracts.QueryParams;
using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.OperationContracts
{
    /// <summary>
    /// Read-only queries against the version management service.
    /// </summary>
    public interface IVvwClient
    {
        /// <summary>
        ///     Findet Produkte, die sich noch in der VVW-Server-Datenbank befinden. Bei den Produkten kann es sich z.B. um
        ///     Versionsupdates handeln.
        ///     Jedes noch nicht bekannte Produkt, das eine höhere Versionsnummer hat, kann ein Update für das Produkt des
        ///     Eingabeparameters sein.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        IReadOnlyList<ProductRelease> FindUpdates(FindUpdatesParam param);

        /// <summary>
        ///     Verweist auf (eine) Abhängigkeiten als Liste.
        ///     Ist z.B. für GUI relevant, um es übersichlicher zu zeigen.
        /// </summary>
        /// <param name="releaseIdentifier"></param>
        /// <returns></returns>
        IReadOnlyList<Dependency> GetDependencies(ReleaseIdentifier releaseIdentifier);

        /// <summary>
        ///     Teilt rekursiv aufgelöste Abhängigkeiten mit. Ist z.B. für einfaches Download-Verhalten der Dateien.
        /// </summary>
        /// <param name="releaseIdentifier"></param>
        /// <returns></returns>
        ReleaseRequirements GetDependenciesRecursive(ReleaseIdentifier releaseIdentifier);

        /// <summary>
        ///     Verweist auf (eine) Abhängigkeiten als Liste.
        ///     Ist z.B. für GUI relevant, um es übersichlicher zu zeigen.
        /// </summary>
        /// <param name="releaseIdentifier"></param>
        /// <returns></returns>
        IReadOnlyList<Dependency> GetProductDependencies(ReleaseIdentifier releaseIdentifier);

        /// <summary>
        ///     Gibt alle <seealso cref="ProductRelease" /> des Produkts mit der angegebenen Id zurück.
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        IReadOnlyList<ProductRelease> GetProductReleases(Guid productId);

        /// <summary>
        ///     Gibt alle registrierten Softwares zurück.
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<Software> GetSoftware();

        /// <summary>
        /// Erhält alle Abhängigkeiten eines SoftwareReleases.
        /// </summary>
        /// <param name="releaseIdentifier"></param>
        /// <returns></returns>
        IReadOnlyList<Dependency> GetSoftwareDependencies(ReleaseIdentifier releaseIdentifier);

        /// <summary>
        ///     Gibt alle registrierten SoftwareReleases zurück.
        /// </summary>
        /// <param name="softwareId"></param>
        /// <returns></returns>
        IReadOnlyList<SoftwareRelease> GetSoftwareReleases(Guid softwareId);

        /// <summary>
        /// Returns a <see cref="ReleaseIdentifier"/> for each <see cref="FindLatestLatestCompatibleVersionsParams.WantedProducts"/>.
        /// - Die unterschiedlichen Softwareprodukte beeinflussen sich gegenseitig
        /// - Es wird immer die letzte Version genommen, außer, wenn es für die bereits installierte Version
        ///   inkompatibel ist.
        /// </summary>
        /// <param name="findLatestLatestCompatibleVersionsParams"></param>
        /// <returns></returns>
        IEnumerable<ReleaseIdentifier> FindLatestLatestCompatibleVersions(
            FindLatestLatestCompatibleVersionsParams findLatestLatestCompatibleVersionsParams);

        /// <summary>
        /// Prüft, ob die gewünschten Produkte zu den bereits installierten Produkten kompatibel sind.
        /// </summary>
        /// <param name="getWantedProductCompatibleToInstalledParam"></param>
        /// <returns></returns>
        CompatibleProductsResult GetWantedProductCompatibleToInstalled(GetWantedProductCompatibleToInstalledParam getWantedProductCompatibleToInstalledParam);

        /// <summary>
        /// Gibt zum WantedProduct (die Softwareeinheiten) alle Softwareeinheiten zurück, die zum Produkt zusätzlich noch installiert werden müssen.
        /// </summary>
        /// <param name="getMinimumRequirementsForWantedProductsParam"></param>
        /// <returns></returns>
        IReadOnlyList<ReleaseIdentifierWithFiles> GetMinimumRequirementsForWantedProducts(GetMinimumRequirementsForWantedProductsParam getMinimumRequirementsForWantedProductsParam);

        /// <summary>
        /// Gibt die Product Releases der gewünschten Produkte für den Kunden zurück.
        /// </summary>
        /// <param name="findLatestLatestCompatibleVersionsParams"></param>
        /// <returns></returns>
        IReadOnlyList<ProductRelease> GetProductReleasesForCustomer(FindLatestLatestCompatibleVersionsParams findLatestLatestCompatibleVersionsParams);
    }
}
