namespace SYRATO.SELLEZO.ServerApp_.ViewModels
{
    public class SqlDatabaseInformationViewModel
    {
        public string DatabaseName { get; set; }
        public string Instance { get; set; }
        public string Hostname { get; set; }
        public bool MakeBackup { get; set; }
        public bool Selectable { get; set; }
        public string RecoveryModel { get; set; }
    }
}
