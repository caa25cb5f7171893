/*
 * Query typed to return a sequence of RegistrationDto, carrying a product and a version string; it
 * matches GetRegistrationsByProductVersionQuery in shape and differs only by type.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByReleaseProcessProductVersionQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        public string Product { get; }
        public string Version { get; }

        /// <summary>
        /// Neither string is validated before being stored.
        /// </summary>
        public GetRegistrationsByReleaseProcessProductVersionQuery(string product, string version)
        {
            Product = product;
            Version = version;
        }
    }
}
