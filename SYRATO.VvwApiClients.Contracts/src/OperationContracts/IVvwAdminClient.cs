using SYRATO.VvwApiClients.Contracts.ContractsWithServerResponse;
using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.OperationContracts
{
    /// <summary>
    /// Adds write operations to the read operations of IVvwClient; each write reports its outcome
    /// in a ServerResponse.
    /// </summary>
    public interface IVvwAdminClient : IVvwClient
    {
        /// <summary>
        /// Lets callers check the client before sending admin operations.
        /// </summary>
        bool IsReady();

        /// <summary>
        ///     Tauscht sehr viele Datensätze en bloc
        /// </summary>
        /// <param name="bulkImportParams"></param>
        /// <returns></returns>
        ServerResponse BulkImport(BulkImportParams bulkImportParams);

        /// <summary>
        ///     Fügt eine neue Software dem VVW hinzu
        /// </summary>
        /// <param name="softwareParam"></param>
        /// <returns></returns>
        SoftwareWithServerResponse AddSoftware(SoftwareParam softwareParam);

        /// <summary>
        ///     Fügt ein neues Software Release hinzu.
        /// </summary>
        /// <param name="softwareReleaseParam"></param>
        /// <returns></returns>
        SoftwareReleaseWithServerResponse AddSoftwareRelease(SoftwareReleaseParam softwareReleaseParam);

        /// <summary>
        ///     Fügt ein neues Product Release hinzu.
        /// </summary>
        /// <param name="productReleaseParam"></param>
        /// <returns></returns>
        ProductReleaseWithServerResponse AddProductRelease(ProductReleaseParam productReleaseParam);

        /// <summary>
        ///     Ändert das Releasedatum eines Product Releases
        /// </summary>
        /// <param name="releaseDateParam"></param>
        /// <returns></returns>
        ProductReleaseWithServerResponse ChangeReleaseDate(ReleaseDateParam releaseDateParam);

        /// <summary>
        ///     Ändert Product Release Infos
        /// </summary>
        /// <param name="changeReleaseInfoParam"></param>
        /// <returns></returns>
        ProductReleaseWithServerResponse ChangeReleaseInfo(ChangeReleaseInfoParam changeReleaseInfoParam);

        /// <summary>
        ///     Gibt die von einem Release abhängigen Product Releases zurück.
        /// </summary>
        /// <param name="releaseIdentifier"></param>
        /// <returns></returns>
        ProductReleaseListWithServerResponse GetDependent(ReleaseIdentifier releaseIdentifier);

        /// <summary>
        ///     Fügt eine neue ReleaseAbhängikeit hinzu (Produktrelease oder Softwarerelease)
        /// </summary>
        /// <param name="dependencyParam"></param>
        /// <returns></returns>
        ServerResponse AddDependency(DependencyParam dependencyParam);

        /// <summary>
        ///     Entfernt ein ReleaseAbhängigkeit (Produktrelease oder Softwarerelease)
        /// </summary>
        /// <param name="dependencyIdentifier"></param>
        /// <returns></returns>
        ServerResponse RemoveDependency(DependencyIdentifier dependencyIdentifier);

        /// <summary>
        ///     Fügt dem ProductRelease eine FileId hinzu.
        /// </summary>
        /// <param name="fileIdParam"></param>
        /// <returns></returns>
        ServerResponse AddFileId(FileIdParam fileIdParam);

        /// <summary>
        ///     Entfernt ein ProductRelease die FileId
        /// </summary>
        /// <param name="fileIdParam"></param>
        /// <returns></returns>
        ServerResponse RemoveFileId(FileIdParam fileIdParam);

        /// <summary>
        /// Ändert die maximalste Version einer Dependency für eine Software.
        /// </summary>
        /// <param name="dependencyParam"></param>
        /// <returns></returns>
        ServerResponse ChangeDependencyMaxVersion(DependencyParam dependencyParam);

        /// <summary>
        /// Ändert das Release-Level eine Produktreleases.
        /// </summary>
        /// <param name="changeReleaseLevelParam"></param>
        /// <returns></returns>
        ServerResponse ChangeReleaseLevel(ChangeReleaseLevelParam changeReleaseLevelParam);

        /// <summary>
        /// Fügt dem angegebenen <see cref="BreakingChangeParam.ReleaseIdentifier"/> (Release) die
        /// <see cref="BreakingChangeParam.ReleasesWithHighestAffectedVersion"/> (bekannte Probleme)
        /// als known_issues hinzu.
        /// </summary>
        /// <param name="breakingChangeParam"></param>
        /// <returns></returns>
        ServerResponse SignalBreakingChange(BreakingChangeParam breakingChangeParam);
    }
}
