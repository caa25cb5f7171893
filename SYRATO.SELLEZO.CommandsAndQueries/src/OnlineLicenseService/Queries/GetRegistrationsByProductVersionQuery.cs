/*
 * Query typed to return a sequence of RegistrationDto, carrying a product string and a version
 * string.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsByProductVersionQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        public string Product { get; }

        public string Version { get; }

        /// <summary>
        /// Same shape as GetRegistrationsByReleaseProcessProductVersionQuery; only the type
        /// distinguishes the two requests.
        /// </summary>
        public GetRegistrationsByProductVersionQuery(string product, string version)
        {
            Product = product;
            Version = version;
        }
    }
}
