using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class LoadRestrictionOptionQuery : IQuery<bool>
    {
        public int LicenseId { get; }

        private LoadRestrictionOptionQuery(int licenseId)
        {
            LicenseId = licenseId;
        }

        public static LoadRestrictionOptionQuery Create(int licenseId)
        {
            return new LoadRestrictionOptionQuery(licenseId);
        }
    }
}
