using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.EventBroker;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;

namespace SYRATO.SELLEZO.ServerApp_.Services
{
    /// <summary>
    /// Client of the ServerService's local endpoint (ServiceAddresses.ServerSvcPipeUri). Every call
    /// opens its own channel factory and channel and closes them again (Mono's net.tcp stand-in for
    /// the pipe does not survive a reused factory after a fault), so a restarted ServerService is
    /// reached again by the next call. Made once at application start (singleton), it also starts
    /// the endpoint on which the ServerService reports back (ServerEventBroker).
    /// </summary>
    public class ServerAppToServerSvcClient : IServerAppToServerSvc
    {
        public ServerAppToServerSvcClient()
        {
            ServerEventBroker.Start();
        }

        private T Call<T>(Func<IServerAppToServerSvc, T> call)
        {
            var factory = ChannelFactoryBuilder.GetPipeFactory<IServerAppToServerSvc>(ServiceAddresses.ServerSvcPipeUri);
            try
            {
                var result = call(factory.CreateChannel());
                factory.Close();
                return result;
            }
            catch
            {
                factory.Abort();
                throw;
            }
        }

        private void Call(Action<IServerAppToServerSvc> call)
        {
            Call(c =>
            {
                call(c);
                return 0;
            });
        }

        public IEnumerable<ClientExtendedDto> GetClientsWithDetails(IEnumerable<string> machineNames) => Call(c => c.GetClientsWithDetails(machineNames));
        public IEnumerable<UserAccountWithConnectionState> InstallAllWithLogOff(Guid fileId) => Call(c => c.InstallAllWithLogOff(fileId));
        public void SaveAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol) => Call(c => c.SaveAcceptanceProtocol(acceptanceProtocol));
        public void Install(string machineName, Guid fileId) => Call(c => c.Install(machineName, fileId));
        public void InstallMultiple(string machineName,bool withLogOff) => Call(c => c.InstallMultiple(machineName, withLogOff));
        public void CancelInstallMultiple(string machineName) => Call(c => c.CancelInstallMultiple(machineName));
        public IEnumerable<ClientDto> GetClients() => Call(c => c.GetClients());
        public ClientExtendedDto GetClientDetails(string machineName) => Call(c => c.GetClientDetails(machineName));
        public void RefreshClientInfo(string machineName) => Call(c => c.RefreshClientInfo(machineName));
        public IEnumerable<UpdateableClientDto> GetUpdateableClients(IEnumerable<string> products) => Call(c => c.GetUpdateableClients(products));
        public string ServerMigrationFirewallRulesToggle() => Call(c => c.ServerMigrationFirewallRulesToggle());
        public string GetConfiguredActiveIp() => Call(c => c.GetConfiguredActiveIp());
        public void ToggleSingleWorkstationMode() => Call(c => c.ToggleSingleWorkstationMode());
        public IEnumerable<InstallableClientDto> GetInstallableClients(IEnumerable<string> products) => Call(c => c.GetInstallableClients(products));
        public void RefreshUpdateableClientsStatus(IEnumerable<string> products) => Call(c => c.RefreshUpdateableClientsStatus(products));
        public void RefreshInstallableClientsStatus(IEnumerable<string> products) => Call(c => c.RefreshInstallableClientsStatus(products));
        public IEnumerable<FileInformationDto> GetFiles() => Call(c => c.GetFiles());
        public Stream DownloadFile(Guid id) => Call(c => c.DownloadFile(id));
        public IEnumerable<FileInformationDto> GetAvailableUpdates() => Call(c => c.GetAvailableUpdates());
        public void RemoveFileInformation(Guid id) => Call(c => c.RemoveFileInformation(id));
        public IEnumerable<ProtocolDto> GetProtocolEntries() => Call(c => c.GetProtocolEntries());
        public void UpdateFileInformation(FileInformationDto file) => Call(c => c.UpdateFileInformation(file));
        public void ClearProtocol() => Call(c => c.ClearProtocol());
        public IEnumerable<TaskEventRecordDto> GetLog(string machineName) => Call(c => c.GetLog(machineName));
        public void ClearLog(string machineName) => Call(c => c.ClearLog(machineName));
        public IEnumerable<UserAccountWithConnectionState> LogOffUsers(string machineName) => Call(c => c.LogOffUsers(machineName));
        public IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfMachine(string machineName) => Call(c => c.GetUserSessionsOfMachine(machineName));
        public IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfFile(Guid fileId) => Call(c => c.GetUserSessionsOfFile(fileId));
        public IEnumerable<UserAccountWithConnectionState> GetAllUserSessions() => Call(c => c.GetAllUserSessions());
        public void RestartAll() => Call(c => c.RestartAll());
        public void Restart(string machineName) => Call(c => c.Restart(machineName));
        public void Shutdown(string machineName) => Call(c => c.Shutdown(machineName));
        public IEnumerable<FileInformationDto> GetAvailableSetups(string machineName) => Call(c => c.GetAvailableSetups(machineName));
        public OsaSellezoDto GetOsaSellezoIds() => Call(c => c.GetOsaSellezoIds());
        public string GetSystemInfo() => Call(c => c.GetSystemInfo());
        public void CancelTask(string machineName) => Call(c => c.CancelTask(machineName));
        public Dictionary<string, string> GetAppSettings() => Call(c => c.GetAppSettings());
        public OverviewDto GetOverview() => Call(c => c.GetOverview());
        public void DeleteClient(string machineName) => Call(c => c.DeleteClient(machineName));
        public void StartVncServer(string machineName) => Call(c => c.StartVncServer(machineName));
        public bool RestartService(string machineName) => Call(c => c.RestartService(machineName));
        public void SaveOsaRegistration(OsaRegistration osaRegistration) => Call(c => c.SaveOsaRegistration(osaRegistration));
        public OsaRegistration GetOsaRegistration() => Call(c => c.GetOsaRegistration());
        public void UpdateOsaRegistration(OsaRegistration osaRegistration) => Call(c => c.UpdateOsaRegistration(osaRegistration));
        public IEnumerable<PcInfo> GetPcsAffectedBySyrato() => Call(c => c.GetPcsAffectedBySyrato());
        public bool DeleteAppLogEntry(string machineName) => Call(c => c.DeleteAppLogEntry(machineName));
        public void SaveSystemInfoHistorical() => Call(c => c.SaveSystemInfoHistorical());
        public IEnumerable<PcInfo> GetPcsWithoutSellezo() => Call(c => c.GetPcsWithoutSellezo());
        public bool TestConnectionToClient(string machineName) => Call(c => c.TestConnectionToClient(machineName));
        public void SaveEmailAddresses(string email, string techEmail, string updatesEmail) => Call(c => c.SaveEmailAddresses(email, techEmail, updatesEmail));
        public string GetEmail() => Call(c => c.GetEmail());
        public string GetTechEmail() => Call(c => c.GetTechEmail());
        public string GetUpdatesEmail() => Call(c => c.GetUpdatesEmail());
        public void TransmitSystemInformations() => Call(c => c.TransmitSystemInformations());
        public void UpdateLanguagesForTranslation(IEnumerable<LanguageForTranslation> languages) => Call(c => c.UpdateLanguagesForTranslation(languages));
        public IEnumerable<LanguageWithActiveFlag> GetLanguagesWithActiveFlag() => Call(c => c.GetLanguagesWithActiveFlag());
        public bool IsVcsDatabase(string connectionString) => Call(c => c.IsVcsDatabase(connectionString));
        public string CheckDatabase(string connectionString) => Call(c => c.CheckDatabase(connectionString));
        public string BackupDatabase(string connectionString) => Call(c => c.BackupDatabase(connectionString));
        public DateTime? GetLastBackupDate(string connectionString) => Call(c => c.GetLastBackupDate(connectionString));
        public string GetDatabaseSize(string connectionString) => Call(c => c.GetDatabaseSize(connectionString));
        public IEnumerable<UserAccountWithConnectionState> InstallClientsWithLogOff(IEnumerable<string> clients, Guid fileId) => Call(c => c.InstallClientsWithLogOff(clients, fileId));
        public void SendClientDetails(string machineName) => Call(c => c.SendClientDetails(machineName));
        public List<UserRestrictionForConfiguration> GetConcurrentUsersVcs(int licenseId) => Call(c => c.GetConcurrentUsersVcs(licenseId));
        public SqlMaintenanceSettingsDto GetSqlMaintenanceSettings() => Call(c => c.GetSqlMaintenanceSettings());
        public List<UserRestrictionForConfiguration> GetConcurrentUsersTcs(int licenseId, List<TcsUserDto> tcsUsers) => Call(c => c.GetConcurrentUsersTcs(licenseId, tcsUsers));
        public void SaveSqlMaintenanceSettings(SqlMaintenanceSettingsDto settings) => Call(c => c.SaveSqlMaintenanceSettings(settings));
        public void SwitchRecoveryModelToSimple(SqlDatabaseInformationDto sqlDatabaseInformation) => Call(c => c.SwitchRecoveryModelToSimple(sqlDatabaseInformation));
        public List<UserRestrictionForConfiguration> GetConcurrentUsersFreeEntry(int licenseId) => Call(c => c.GetConcurrentUsersFreeEntry(licenseId));
        public SqlMaintenanceSettingsDto GetDefaultSqlMaintenanceSettings() => Call(c => c.GetDefaultSqlMaintenanceSettings());
        public bool GetConcurrentRestrictionOption(int licenseId) => Call(c => c.GetConcurrentRestrictionOption(licenseId));
        public void RestartSqlMaintenanceWorker() => Call(c => c.RestartSqlMaintenanceWorker());
        public void SaveConcurrentRestrictionOption(int licenseId, bool restricted) => Call(c => c.SaveConcurrentRestrictionOption(licenseId, restricted));
        public IEnumerable<LogEntrySqlMaintenance> GetSqlMaintenanceLogEntries() => Call(c => c.GetSqlMaintenanceLogEntries());
        public void SaveConcurrentUserRestriction(int licenseId, string condition, bool userActive, bool restricted) => Call(c => c.SaveConcurrentUserRestriction(licenseId, condition, userActive, restricted));
        public IEnumerable<SqlMaintenanceInformation> GetSqlMaintenanceInformations() => Call(c => c.GetSqlMaintenanceInformations());
        public IEnumerable<LicenseCache> GetLicensesUsed() => Call(c => c.GetLicensesUsed());
        public IEnumerable<SqlDatabaseInformationDto> GetAllConfiguredDatabases() => Call(c => c.GetAllConfiguredDatabases());
        public void AddDatabaseToSqlMaintenanceExceptions(string connectionString) => Call(c => c.AddDatabaseToSqlMaintenanceExceptions(connectionString));
        public void RestartSqlMaintenanceWorkerWithoutPrepare() => Call(c => c.RestartSqlMaintenanceWorkerWithoutPrepare());
        public IEnumerable<LicenseProductGroup> GetLicenseProductGroups() => Call(c => c.GetLicenseProductGroups());
        public void ApplyLicenseRestrictionsForProductGroup(int productId) => Call(c => c.ApplyLicenseRestrictionsForProductGroup(productId));
        public void CheckClientUpdateReadyStatus(string machineName) => Call(c => c.CheckClientUpdateReadyStatus(machineName));
        public IEnumerable<DatabaseBackupCheckTextModel> CheckServerUpdateReadyStatus() => Call(c => c.CheckServerUpdateReadyStatus());
        public IEnumerable<ProductSetupInformation> GetSetupOffers(bool allSetups) => Call(c => c.GetSetupOffers(allSetups));
        public void DownloadSetup(Guid setupId) => Call(c => c.DownloadSetup(setupId));
        public IEnumerable<VcsUserDto> GetVcsUsers() => Call(c => c.GetVcsUsers());
        public IEnumerable<JpsUserDto> GetJpsUsers() => Call(c => c.GetJpsUsers());
        public void UpdateVcsCompanyDescription(string connectionstring, VcsCompanyDescription vcsCompanyDescription) => Call(c => c.UpdateVcsCompanyDescription(connectionstring, vcsCompanyDescription));
        public VcsCompanyDescription GetVcsCompanyDescription(string connectionstring) => Call(c => c.GetVcsCompanyDescription(connectionstring));
        public string GetClientUpdatesInProgress(string[] machineNames) => Call(c => c.GetClientUpdatesInProgress(machineNames));
        public bool IsCashTerminalResetNeeded(string connectionString) => Call(c => c.IsCashTerminalResetNeeded(connectionString));
        public void TransmitEmailAddresses(string email, string techEmail, string updatesEmail) => Call(c => c.TransmitEmailAddresses(email, techEmail, updatesEmail));
        public void ChangeRoleName(string newName, Guid roleId) => Call(c => c.ChangeRoleName(newName, roleId));
        public void AddClientUpdatesToDatabase(string machineName, DateTime? scheduledUpDateTime, IEnumerable<Guid> updateFileIds) => Call(c => c.AddClientUpdatesToDatabase(machineName, scheduledUpDateTime, updateFileIds));
        public void SendMailForOfflineClients(IEnumerable<string> clientNames) => Call(c => c.SendMailForOfflineClients(clientNames));
        public bool GetDriveHasEnoughFreeSpace(string machineName) => Call(c => c.GetDriveHasEnoughFreeSpace(machineName));
        public bool GetMachineWasRebootedRecently(string machineName) => Call(c => c.GetMachineWasRebootedRecently(machineName));
        public int SaveEmployee(UserWizardParams userWizardParams) => Call(c => c.SaveEmployee(userWizardParams));
        public void DeactivateEmployee(int employeeId) => Call(c => c.DeactivateEmployee(employeeId));
        public Version GetTcsVersion() => Call(c => c.GetTcsVersion());
        public Guid AddUser(UserDto user) => Call(c => c.AddUser(user));
        public void AddUserWithCustomHash(UserDto user, string customHash) => Call(c => c.AddUserWithCustomHash(user, customHash));
        public void UpdateUser(UserDto user) => Call(c => c.UpdateUser(user));
        public void UpdateUserPassword(Guid id, string password) => Call(c => c.UpdateUserPassword(id, password));
        public IEnumerable<RoleDto> GetRoles() => Call(c => c.GetRoles());
        public IEnumerable<RoleDto> GetUserRoles(Guid userId) => Call(c => c.GetUserRoles(userId));
        public IEnumerable<UserDto> GetRoleUsers(Guid roleId) => Call(c => c.GetRoleUsers(roleId));
        public IEnumerable<RoleDto> GetAddableRoles(Guid userId) => Call(c => c.GetAddableRoles(userId));
        public IEnumerable<UserDto> GetAddableUsers(Guid roleId) => Call(c => c.GetAddableUsers(roleId));
        public void AddRole(string name) => Call(c => c.AddRole(name));
        public void DeleteRole(Guid roleId) => Call(c => c.DeleteRole(roleId));
        public void AddUserRoles(Guid userId, IEnumerable<RoleDto> roles) => Call(c => c.AddUserRoles(userId, roles));
        public void AddRoleUsers(RoleDto role, IEnumerable<Guid> userIds) => Call(c => c.AddRoleUsers(role, userIds));
        public void RemoveUserRole(Guid userId, RoleDto role) => Call(c => c.RemoveUserRole(userId, role));
        public IEnumerable<ApplicationDto> GetApplications() => Call(c => c.GetApplications());
        public IEnumerable<RolePermissionDto> GetRolePermissions(RoleDto role, ApplicationDto application) => Call(c => c.GetRolePermissions(role, application));
        public void UpdateRolePermissions(RoleDto role, ApplicationDto application, IEnumerable<RolePermissionDto> rolePermissions) => Call(c => c.UpdateRolePermissions(role, application, rolePermissions));
        public IEnumerable<PermissionDto> GetEffectiveUserPermissions(Guid userId) => Call(c => c.GetEffectiveUserPermissions(userId));
        public UserDto GetUser(Guid userId) => Call(c => c.GetUser(userId));
        public void RemoveUser(Guid userId) => Call(c => c.RemoveUser(userId));
        public void RemoveAllUsers() => Call(c => c.RemoveAllUsers());
        public IEnumerable<UserDto> GetUsers() => Call(c => c.GetUsers());
        public void RefreshUseOldLicenseMethodBool() => Call(c => c.RefreshUseOldLicenseMethodBool());
    }
}
