using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class DeleteSingleLicenseRestrictionCommand : ICommand
    {
        public int LicenseId { get; }

        public string Condition { get; }

        private DeleteSingleLicenseRestrictionCommand(int licenseId, string condition)
        {
            LicenseId = licenseId;
            Condition = condition;
        }

        public static DeleteSingleLicenseRestrictionCommand Create(int licenseId, string condition)
        {
            return new DeleteSingleLicenseRestrictionCommand(licenseId, condition);
        }
    }
}
