using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS
{
    public class UpdateVcsCompanyDescriptionCommand : ICommand
    {
        public string Connectionstring { get; }

        public VcsCompanyDescription VcsCompanyDescription { get; }

        public UpdateVcsCompanyDescriptionCommand(string connectionstring, VcsCompanyDescription vcsCompanyDescription)
        {
            Connectionstring = connectionstring;
            VcsCompanyDescription = vcsCompanyDescription;
        }
    }
}
