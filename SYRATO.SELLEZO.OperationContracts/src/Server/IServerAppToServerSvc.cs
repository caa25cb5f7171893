using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.LicensingContracts_;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// Operations the admin web app calls on the ServerService (local pipe).
    /// </summary>
    [ServiceContract]
    public interface IServerAppToServerSvc : IUserAdministration, ISvcHostToSvc
    {
        [OperationContract]
        void Install(string machineName, Guid fileId);

        [OperationContract]
        void InstallMultiple(string machineName,bool withLogOff);

        [OperationContract]
        void CancelInstallMultiple(string machineName);

        [OperationContract]
        IEnumerable<ClientDto> GetClients();

        [OperationContract]
        ClientExtendedDto GetClientDetails(string machineName);

        [OperationContract]
        void RefreshClientInfo(string machineName);

        [OperationContract]
        IEnumerable<UpdateableClientDto> GetUpdateableClients(IEnumerable<string> products);

        [OperationContract]
        string ServerMigrationFirewallRulesToggle();

        [OperationContract]
        string GetConfiguredActiveIp();

        [OperationContract]
        void ToggleSingleWorkstationMode();

        [OperationContract]
        IEnumerable<InstallableClientDto> GetInstallableClients(IEnumerable<string> products);

        [OperationContract]
        void RefreshUpdateableClientsStatus(IEnumerable<string> products);

        [OperationContract]
        void RefreshInstallableClientsStatus(IEnumerable<string> products);

        [OperationContract]
        IEnumerable<FileInformationDto> GetFiles();

        [OperationContract]
        Stream DownloadFile(Guid id);

        [OperationContract]
        IEnumerable<FileInformationDto> GetAvailableUpdates();

        [OperationContract]
        void RemoveFileInformation(Guid id);

        [OperationContract]
        IEnumerable<ProtocolDto> GetProtocolEntries();

        [OperationContract]
        void UpdateFileInformation(FileInformationDto file);

        [OperationContract]
        void ClearProtocol();

        [OperationContract]
        IEnumerable<TaskEventRecordDto> GetLog(string machineName);

        [OperationContract]
        void ClearLog(string machineName);

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> LogOffUsers(string machineName);

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfMachine(string machineName);

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfFile(Guid fileId);

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> GetAllUserSessions();

        [OperationContract]
        void RestartAll();

        [OperationContract]
        void Restart(string machineName);

        [OperationContract]
        void Shutdown(string machineName);

        [OperationContract]
        IEnumerable<FileInformationDto> GetAvailableSetups(string machineName);

        [OperationContract]
        OsaSellezoDto GetOsaSellezoIds();

        [OperationContract]
        string GetSystemInfo();

        [OperationContract]
        void CancelTask(string machineName);

        [OperationContract]
        Dictionary<string, string> GetAppSettings();

        [OperationContract]
        OverviewDto GetOverview();

        [OperationContract]
        void DeleteClient(string machineName);

        [OperationContract]
        void StartVncServer(string machineName);

        [OperationContract]
        bool RestartService(string machineName);

        [OperationContract]
        void SaveOsaRegistration(OsaRegistration osaRegistration);

        [OperationContract]
        OsaRegistration GetOsaRegistration();

        [OperationContract]
        void UpdateOsaRegistration(OsaRegistration osaRegistration);

        [OperationContract]
        IEnumerable<PcInfo> GetPcsAffectedBySyrato();

        [OperationContract]
        bool DeleteAppLogEntry(string machineName);

        [OperationContract]
        void SaveSystemInfoHistorical();

        [OperationContract]
        IEnumerable<PcInfo> GetPcsWithoutSellezo();

        [OperationContract]
        bool TestConnectionToClient(string machineName);

        [OperationContract]
        void SaveEmailAddresses(string email, string techEmail, string updatesEmail);

        [OperationContract]
        string GetEmail();

        [OperationContract]
        string GetTechEmail();

        [OperationContract]
        string GetUpdatesEmail();

        [OperationContract]
        void TransmitSystemInformations();

        [OperationContract]
        void UpdateLanguagesForTranslation(IEnumerable<LanguageForTranslation> languages);

        [OperationContract]
        IEnumerable<LanguageWithActiveFlag> GetLanguagesWithActiveFlag();

        [OperationContract]
        bool IsVcsDatabase(string connectionString);

        [OperationContract]
        string CheckDatabase(string connectionString);

        [OperationContract]
        string BackupDatabase(string connectionString);

        [OperationContract]
        DateTime? GetLastBackupDate(string connectionString);

        [OperationContract]
        string GetDatabaseSize(string connectionString);

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> InstallClientsWithLogOff(IEnumerable<string> clients, Guid fileId);

        [OperationContract]
        void SendClientDetails(string machineName);

        [OperationContract]
        List<UserRestrictionForConfiguration> GetConcurrentUsersVcs(int licenseId);

        [OperationContract]
        SqlMaintenanceSettingsDto GetSqlMaintenanceSettings();

        [OperationContract]
        List<UserRestrictionForConfiguration> GetConcurrentUsersTcs(int licenseId, List<TcsUserDto> tcsUsers);

        [OperationContract]
        void SaveSqlMaintenanceSettings(SqlMaintenanceSettingsDto settings);

        [OperationContract]
        void SwitchRecoveryModelToSimple(SqlDatabaseInformationDto sqlDatabaseInformation);

        [OperationContract]
        List<UserRestrictionForConfiguration> GetConcurrentUsersFreeEntry(int licenseId);

        [OperationContract]
        SqlMaintenanceSettingsDto GetDefaultSqlMaintenanceSettings();

        [OperationContract]
        bool GetConcurrentRestrictionOption(int licenseId);

        [OperationContract]
        void RestartSqlMaintenanceWorker();

        [OperationContract]
        void SaveConcurrentRestrictionOption(int licenseId, bool restricted);

        [OperationContract]
        IEnumerable<LogEntrySqlMaintenance> GetSqlMaintenanceLogEntries();

        [OperationContract]
        void SaveConcurrentUserRestriction(int licenseId, string condition, bool userActive, bool restricted);

        [OperationContract]
        IEnumerable<SqlMaintenanceInformation> GetSqlMaintenanceInformations();

        [OperationContract]
        IEnumerable<LicenseCache> GetLicensesUsed();

        [OperationContract]
        IEnumerable<SqlDatabaseInformationDto> GetAllConfiguredDatabases();

        [OperationContract]
        void AddDatabaseToSqlMaintenanceExceptions(string connectionString);

        [OperationContract]
        void RestartSqlMaintenanceWorkerWithoutPrepare();

        [OperationContract]
        IEnumerable<LicenseProductGroup> GetLicenseProductGroups();

        [OperationContract]
        void ApplyLicenseRestrictionsForProductGroup(int productId);

        [OperationContract]
        void CheckClientUpdateReadyStatus(string machineName);

        [OperationContract]
        IEnumerable<DatabaseBackupCheckTextModel> CheckServerUpdateReadyStatus();

        [OperationContract]
        IEnumerable<ProductSetupInformation> GetSetupOffers(bool allSetups);

        [OperationContract]
        void DownloadSetup(Guid setupId);

        [OperationContract]
        IEnumerable<VcsUserDto> GetVcsUsers();

        [OperationContract]
        IEnumerable<JpsUserDto> GetJpsUsers();

        [OperationContract]
        void UpdateVcsCompanyDescription(string connectionstring, VcsCompanyDescription vcsCompanyDescription);

        [OperationContract]
        VcsCompanyDescription GetVcsCompanyDescription(string connectionstring);

        [OperationContract]
        string GetClientUpdatesInProgress(string[] machineNames);

        [OperationContract]
        bool IsCashTerminalResetNeeded(string connectionString);

        [OperationContract]
        void TransmitEmailAddresses(string email, string techEmail, string updatesEmail);

        [OperationContract]
        void ChangeRoleName(string newName, Guid roleId);

        [OperationContract]
        void AddClientUpdatesToDatabase(string machineName, DateTime? scheduledUpDateTime, IEnumerable<Guid> updateFileIds);

        [OperationContract]
        void SendMailForOfflineClients(IEnumerable<string> clientNames);

        [OperationContract]
        bool GetDriveHasEnoughFreeSpace(string machineName);

        [OperationContract]
        bool GetMachineWasRebootedRecently(string machineName);

        [OperationContract]
        int SaveEmployee(UserWizardParams userWizardParams);

        [OperationContract]
        void DeactivateEmployee(int employeeId);

        [OperationContract]
        Version GetTcsVersion();

        [OperationContract]
        IEnumerable<ClientExtendedDto> GetClientsWithDetails(IEnumerable<string> machineNames);

        [OperationContract]
        IEnumerable<UserAccountWithConnectionState> InstallAllWithLogOff(Guid fileId);

        [OperationContract]
        void SaveAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol);
    }
}
