using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class GetLicenseRestrictionsQuery : IQuery<LicenseWithRestrictions>
    {
        public int LicenseId { get; }

        private GetLicenseRestrictionsQuery(int licenseId)
        {
            LicenseId = licenseId;
        }

        public static GetLicenseRestrictionsQuery Create(int licenseId)
        {
            return new GetLicenseRestrictionsQuery(licenseId);
        }
    }
}
