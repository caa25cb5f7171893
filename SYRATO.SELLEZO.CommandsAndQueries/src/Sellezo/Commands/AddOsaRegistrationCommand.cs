using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOsaRegistrationCommand : ICommand
    {
        public OsaRegistration OsaRegistration { get; }

        public AddOsaRegistrationCommand(OsaRegistration osaRegistration)
        {
            OsaRegistration = osaRegistration;
        }
    }
}
