/*
 * Exposes the IVvwClient operations as thin wrappers, each forwarding to one SendRequest call on
 * an injected IVvwRestClient and returning the result typed to the method's return type. Each call
 * passes its operation name as a string literal, plus the caller's argument when there is one.
 * Five methods also pass TargetController.Query; the others omit that argument. No state is held
 * besides the client, and no input is checked or changed here, so null arguments and request
 * failures are left to the rest client.
 */
namespace SYRATO.VvwApiClients.ApiClient
{
    using System;
    using System.Collections.Generic;
    using Contracts.DataContracts;
    using Contracts.DataContracts.QueryParams;
    using Contracts.OperationContracts;

    public class VvwClient : IVvwClient
    {
        /// <summary>
        /// The only state, and every call goes through it; the constructor stores it without a null
        /// check, so a null client surfaces at the first request as a NullReferenceException.
        /// </summary>
        private readonly IVvwRestClient _client;

        public VvwClient(IVvwRestClient client)
        {
            _client = client;
        }

        public IReadOnlyList<Software> GetSoftware()
        {
            // The string literal is what selects the remote operation and matches the method name,
            // so renaming a method does not change the request, but editing the literal does.
            return _client.SendRequest<IReadOnlyList<Software>>("GetSoftware");
        }

        public IReadOnlyList<SoftwareRelease> GetSoftwareReleases(Guid softwareId)
        {
            return _client.SendRequest<IReadOnlyList<SoftwareRelease>>("GetSoftwareReleases", softwareId);
        }

        public IEnumerable<ReleaseIdentifier> FindLatestLatestCompatibleVersions(FindLatestLatestCompatibleVersionsParams findLatestLatestCompatibleVersionsParams)
        {
            return _client.SendRequest<IEnumerable<ReleaseIdentifier>>("FindLatestLatestCompatibleVersions", findLatestLatestCompatibleVersionsParams, TargetController.Query);
        }

        public CompatibleProductsResult GetWantedProductCompatibleToInstalled(GetWantedProductCompatibleToInstalledParam getWantedProductCompatibleToInstalledParam)
        {
            return _client.SendRequest<CompatibleProductsResult>("GetWantedProductCompatibleToInstalled", getWantedProductCompatibleToInstalledParam, TargetController.Query);
        }

        public IReadOnlyList<ReleaseIdentifierWithFiles> GetMinimumRequirementsForWantedProducts(GetMinimumRequirementsForWantedProductsParam getMinimumRequirementsForWantedProductsParam)
        {
            return _client.SendRequest<IReadOnlyList<ReleaseIdentifierWithFiles>>("GetMinimumRequirementsForWantedProducts", getMinimumRequirementsForWantedProductsParam, TargetController.Query);
        }

        /// <summary>
        /// Reuses the parameter type of FindLatestLatestCompatibleVersions but sends a different
        /// operation name and expects a list of ProductRelease instead.
        /// </summary>
        public IReadOnlyList<ProductRelease> GetProductReleasesForCustomer(FindLatestLatestCompatibleVersionsParams findLatestLatestCompatibleVersionsParams)
        {
            return _client.SendRequest<IReadOnlyList<ProductRelease>>("GetProductReleasesForCustomer", findLatestLatestCompatibleVersionsParams, TargetController.Query);
        }


        public IReadOnlyList<ProductRelease> GetProductReleases(Guid productId)
        {
            return _client.SendRequest<IReadOnlyList<ProductRelease>>("GetProductReleases", productId);
        }

        /// <summary>
        /// This and the next two send the same ReleaseIdentifier and expect the same result type,
        /// differing only in operation name; GetDependenciesRecursive sends it too but expects one
        /// ReleaseRequirements.
        /// </summary>
        public IReadOnlyList<Dependency> GetSoftwareDependencies(ReleaseIdentifier releaseIdentifier)
        {
            return _client.SendRequest<IReadOnlyList<Dependency>>("GetSoftwareDependencies", releaseIdentifier);
        }

        public IReadOnlyList<Dependency> GetProductDependencies(ReleaseIdentifier releaseIdentifier)
        {            
            return _client.SendRequest<IReadOnlyList<Dependency>>("GetProductDependencies", releaseIdentifier);
        }

        public IReadOnlyList<Dependency> GetDependencies(ReleaseIdentifier releaseIdentifier)
        {
            return _client.SendRequest<IReadOnlyList<Dependency>>("GetDependencies", releaseIdentifier);
        }

        public ReleaseRequirements GetDependenciesRecursive(ReleaseIdentifier releaseIdentifier)
        {
            return _client.SendRequest<ReleaseRequirements>("GetDependenciesRecursive", releaseIdentifier);
        }


        /// <summary>
        /// Like the other parameter-object calls, this passes TargetController.Query.
        /// </summary>
        public IReadOnlyList<ProductRelease> FindUpdates(FindUpdatesParam param)
        {
            return _client.SendRequest<IReadOnlyList<ProductRelease>>("FindUpdates", param, TargetController.Query);
        }
    }
}
