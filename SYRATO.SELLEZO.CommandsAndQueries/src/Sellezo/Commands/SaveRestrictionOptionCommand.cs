using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class SaveRestrictionOptionCommand : ICommand
    {
        public int LicenseId { get; }

        public bool Restricted { get; }

        private SaveRestrictionOptionCommand(int licenseId, bool restricted)
        {
            LicenseId = licenseId;
            Restricted = restricted;
        }

        public static SaveRestrictionOptionCommand Create(int licenseId, bool restricted)
        {
            return new SaveRestrictionOptionCommand(licenseId, restricted);
        }
    }
}
