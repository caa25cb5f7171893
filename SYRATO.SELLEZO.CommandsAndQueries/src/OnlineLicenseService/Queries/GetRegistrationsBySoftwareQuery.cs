/*
 * Query typed to return a sequence of RegistrationDto, carrying one software name string that is
 * stored unchecked and read-only afterward.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationsBySoftwareQuery : IQuery<IEnumerable<RegistrationDto>>
    {
        public string SoftwareName { get; }

        public GetRegistrationsBySoftwareQuery(string softwareName)
        {
            SoftwareName = softwareName;
        }
    }
}
