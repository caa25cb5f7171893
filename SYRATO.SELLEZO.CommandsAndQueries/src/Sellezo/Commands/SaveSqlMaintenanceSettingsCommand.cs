using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class SaveSqlMaintenanceSettingsCommand : ICommand
    {
        public string Settings { get; }

        private SaveSqlMaintenanceSettingsCommand(string settings)
        {
            Settings = settings;
        }

        public static SaveSqlMaintenanceSettingsCommand Create(string settings)
        {
            return new SaveSqlMaintenanceSettingsCommand(settings);
        }
    }
}
