using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddLicenseRestrictionsCommand : ICommand
    {
        public List<LicenseWithRestrictions> LicensesWithRestrictions { get; }

        private AddLicenseRestrictionsCommand(List<LicenseWithRestrictions> licensesWithRestrictions)
        {
            LicensesWithRestrictions = licensesWithRestrictions;
        }

        public static AddLicenseRestrictionsCommand Create(List<LicenseWithRestrictions> licensesWithRestrictions)
        {
            return new AddLicenseRestrictionsCommand(licensesWithRestrictions);
        }
    }
}
