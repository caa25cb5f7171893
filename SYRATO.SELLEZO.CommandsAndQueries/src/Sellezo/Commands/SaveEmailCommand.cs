using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class SaveEmailCommand : ICommand
    {
        public string Email { get; }

        public string TechEmail { get; }

        public string UpdatesEmail { get; }

        public SaveEmailCommand(string email, string techEmail, string updatesEmail)
        {
            Email = email;
            TechEmail = techEmail;
            UpdatesEmail = updatesEmail;
        }
    }
}
