using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class ApplyLicenseRestrictionsForProductGroupCommand : ICommand
    {
        public int LicenseId { get; }

        public IEnumerable<int> LicenseIds { get; }

        public ApplyLicenseRestrictionsForProductGroupCommand(int licenseId, IEnumerable<int> licenseIds)
        {
            LicenseId = licenseId;
            LicenseIds = licenseIds;
        }
    }
}
