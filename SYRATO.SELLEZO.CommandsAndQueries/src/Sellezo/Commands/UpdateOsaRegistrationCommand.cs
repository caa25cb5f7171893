using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class UpdateOsaRegistrationCommand : ICommand
    {
        public OsaRegistration OsaRegistration { get; }

        public UpdateOsaRegistrationCommand(OsaRegistration osaRegistration)
        {
            OsaRegistration = osaRegistration;
        }
    }
}
