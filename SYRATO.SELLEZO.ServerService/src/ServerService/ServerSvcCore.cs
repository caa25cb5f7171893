/*
 * Serves license concurrency settings, SQL maintenance configuration and client-info refresh
 * requests for the server service. The concurrent-user lists combine a set of known users with the
 * restrictions stored for a license: users that match a restriction are marked active, and
 * restrictions with no matching user are appended as active entries. Changes to restrictions are
 * written through the command processor and then announced with a SignalR refresh. Saving SQL
 * maintenance settings reads the current settings first, works out which databases will now be
 * backed up, and flags those that were previously excepted for a full backup. After that it
 * persists the settings and restarts the maintenance worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;

using Common.Logging;

using SYRATO.CommonExtensions;
using SYRATO.LicensingContracts_;
using SYRATO.MssqlMaintenance;
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using SYRATO.SELLEZO.SharedContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;

using MoreLinq;

using SqlMaintenanceSettingsDto = SYRATO.SELLEZO.SharedContracts_.DataContracts.SqlMaintenanceSettingsDto;

namespace SYRATO.SELLEZO.ServerService_
{
    public partial class ServerSvcCore : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration, ISvcHostToSvc
    {
        #region IClientSvcToServerSvc Members

        /// <summary>
        /// Builds the list from the VCS security users and merges in the license restrictions. For
        /// example, users "user1","USER2" and restrictions "user2","user3" give user1 (Active not
        /// set), USER2 (active) and an appended active user3.
        /// </summary>
        public List<UserRestrictionForConfiguration> GetConcurrentUsersVcs(int licenseId)
        {
            var concurrentUses = _queryProcessor.Process(GetLicenseRestrictionsQuery.Create(licenseId));

            // Each user becomes an entry carrying only its name as Condition; Active is left unset
            // here and is only set by the matching below.
            var concurrentUsers = _queryProcessor
                .Process(new GetVcsSecurityUserQuery())
                .Select(x => new UserRestrictionForConfiguration
                {
                    Condition = x.Name
                })
                .ToList();


            // With no stored result, or no restrictions, the plain user list is returned without
            // any entry being marked active.
            if (concurrentUses?.Restrictions == null || !concurrentUses.Restrictions.Any())
            {
                return concurrentUsers;
            }

            foreach (UserRestrictionForConfiguration user in concurrentUsers)
            {
                // Matching uses a current-culture, case-insensitive comparison, so "Admin" and
                // "admin" count as the same user.
                if (concurrentUses.Restrictions.FirstOrDefault(x => string.Equals(x.Condition, user.Condition, StringComparison.CurrentCultureIgnoreCase)) != null)
                {
                    user.Active = true;
                }
            }

            // Restrictions for names not in the user list are still shown, as active. Because
            // appended entries join the searched list, a second restriction differing only in case
            // is not appended twice.
            foreach (LicenseRestriction userRestriction in concurrentUses.Restrictions)
            {
                if (concurrentUsers.FirstOrDefault(x => string.Equals(x.Condition, userRestriction.Condition, StringComparison.CurrentCultureIgnoreCase)) == null)
                {
                    concurrentUsers.Add(new UserRestrictionForConfiguration
                    {
                        Condition = userRestriction.Condition,
                        Active = true
                    });
                }
            }

            return concurrentUsers;
        }

        /// <summary>
        /// Works like the VCS variant, but takes its users from the caller's tcsUsers. That list
        /// must not be null, because Where would throw on it. Duplicate names in it stay as
        /// separate entries.
        /// </summary>
        public List<UserRestrictionForConfiguration> GetConcurrentUsersTcs(int licenseId, List<TcsUserDto> tcsUsers)
        {
            var concurrentUses = _queryProcessor.Process(GetLicenseRestrictionsQuery.Create(licenseId));

            // Users with null, empty or whitespace-only names are dropped before merging.
            var concurrentUsers = tcsUsers
                .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                .Select(x => new UserRestrictionForConfiguration
                {
                    Condition = x.Name,
                })
                .ToList();

            if (concurrentUses?.Restrictions == null || !concurrentUses.Restrictions.Any())
            {
                return concurrentUsers;
            }

            foreach (var user in concurrentUsers)
            {
                if (concurrentUses.Restrictions.FirstOrDefault(x => string.Equals(x.Condition, user.Condition, StringComparison.CurrentCultureIgnoreCase)) != null)
                {
                    user.Active = true;
                }
            }

            foreach (LicenseRestriction restriction in concurrentUses.Restrictions)
            {
                if (concurrentUsers.FirstOrDefault(x => string.Equals(x.Condition, restriction.Condition, StringComparison.CurrentCultureIgnoreCase)) == null)
                {
                    concurrentUsers.Add(new UserRestrictionForConfiguration()
                    {
                        Condition = restriction.Condition,
                        Active = true
                    });
                }
            }

            return concurrentUsers;
        }

        /// <summary>
        /// Has no separate user source, so each stored restriction maps one-to-one to an active
        /// entry. A null result or null Restrictions gives an empty list.
        /// </summary>
        public List<UserRestrictionForConfiguration> GetConcurrentUsersFreeEntry(int licenseId)
        {
            var concurrentUses = _queryProcessor.Process(GetLicenseRestrictionsQuery.Create(licenseId));
            var configurationUsers = new List<UserRestrictionForConfiguration>();

            if (concurrentUses?.Restrictions != null)
            {
                return concurrentUses.Restrictions
                    .Select(x => new UserRestrictionForConfiguration()
                    {
                        Condition = x.Condition,
                        Active = true
                    })
                    .ToList();
            }

            return configurationUsers;
        }

        public bool GetConcurrentRestrictionOption(int licenseId)
        {
            return _queryProcessor.Process(LoadRestrictionOptionQuery.Create(licenseId));
        }

        /// <summary>
        /// The setting is saved before the refresh is sent, so anything the refresh triggers reads
        /// the new value.
        /// </summary>
        public void SaveConcurrentRestrictionOption(int licenseId, bool restricted)
        {
            _commandProcessor.Process(SaveRestrictionOptionCommand.Create(licenseId, restricted));

            _licenseServiceSignalR.RefreshUsersRestrictions();
        }

        /// <summary>
        /// When userActive is true, a single restriction is added for the condition, wrapped in a
        /// one-license list for the add command. Otherwise the restriction for that condition is
        /// deleted and restricted is ignored. Either way, a refresh follows.
        /// </summary>
        public void SaveConcurrentUserRestriction(
            int licenseId,
            string condition,
            bool userActive,
            bool restricted)
        {
            if (userActive)
            {
                var newRestrictions = new List<LicenseWithRestrictions>
                {
                    new LicenseWithRestrictions
                    {
                        LicenseId = licenseId,
                        Restrictions = new List<LicenseRestriction>
                        {
                           new LicenseRestriction{Condition = condition, Restricted = restricted},
                        }
                    }
                };
                _commandProcessor.Process(AddLicenseRestrictionsCommand.Create(newRestrictions));
            }
            else
            {
                _commandProcessor.Process(DeleteSingleLicenseRestrictionCommand.Create(licenseId, condition));
            }

            _licenseServiceSignalR.RefreshUsersRestrictions();
        }
        #endregion

        #region IServerAppToServerSvc specific members
        public IEnumerable<LicenseCache> GetLicensesUsed()
        {
            return _licenseServiceSignalR.GetCache();
        }
        #endregion

        #region IClientSvcToServerSvc
        /// <inheritdoc />
        public SqlMaintenanceSettingsDto GetSqlMaintenanceSettings()
        {
            var settings = _sqlMaintenanceSettingsManager.GetSettings();
            var mapSettings = _sqlMaintenanceSettingsMapper.MapSettingsToDto(settings);

            return mapSettings;
        }
        /// <summary>
        /// The order of steps matters. The old settings must be read before SaveSettings overwrites
        /// them, because the full-backup calculation compares old exceptions with the new ones. Any
        /// failure is logged and then rethrown with its original stack.
        /// </summary>
        public void SaveSqlMaintenanceSettings(SqlMaintenanceSettingsDto settings)
        {
            try
            {
                // Get old Settings
                var oldSettings = GetSqlMaintenanceSettings();

                // Get Databases which will be backup (no exceptions come as null, as GetSqlMaintenanceSettings gives them)
                var databasesToBackup = this.GetDatabasesToBackup(settings.DatabaseExceptions?.ToList() ?? new List<SqlDatabaseInformationDto>());

                // Caculate if database settings change => full backup
                settings.BackupInformations = MakeFullBackup(databasesToBackup, oldSettings.DatabaseExceptions?.ToList());

                // Mapp to settings
                var newSettings = _sqlMaintenanceSettingsMapper.MapSettingsDtoToSettings(settings);

                // The worker is restarted only after a successful save, so it picks up the new
                // settings.
                _sqlMaintenanceSettingsManager.SaveSettings(newSettings);

                _sqlMaintenanceWorker.Restart();
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
                throw;
            }
        }

        /// <summary>
        /// Maps the DTO's host, instance, database name and recovery model onto the domain type
        /// that the maintenance functions expect.
        /// </summary>
        public void SwitchRecoveryModelToSimple(SqlDatabaseInformationDto sqlDatabaseInformation)
        {
            _sqlMaintenanceFunctions.SwitchRecoveryModelToSimple(SqlDatabaseInformation.Create(sqlDatabaseInformation.Hostname, sqlDatabaseInformation.Instance, sqlDatabaseInformation.DatabaseName, sqlDatabaseInformation.RecoveryModel));
        }

        /// <summary>
        /// Returns the databases that will now be backed up but were listed as exceptions before,
        /// so their first backup is a full one. For example, with old exception host\inst/DB1, no
        /// new exceptions, and DB1 and DB2 configured, only DB1 is returned with MakeFullBackup
        /// set. Null old exceptions give an empty list.
        /// </summary>
        private IEnumerable<SqlBackupInformationDto> MakeFullBackup(
            List<SqlBackupInformationDto> databasesToBackup,
            List<SqlDatabaseInformationDto> oldExceptions)
        {
            var fullBackupNeeded = new List<SqlBackupInformationDto>();

            if (oldExceptions == null)
            {
                return fullBackupNeeded;
            }

            foreach (SqlBackupInformationDto database in databasesToBackup)
            {
                // An entry matches only when HostAndInstance and DatabaseName both match, each
                // compared case-insensitively in the current culture.
                if (oldExceptions.FirstOrDefault(x => string.Equals(x.HostAndInstance, database.HostAndInstance, StringComparison.CurrentCultureIgnoreCase)
                && string.Equals(x.DatabaseName, database.DatabaseName, StringComparison.CurrentCultureIgnoreCase)) != null)
                {
                    fullBackupNeeded.Add(new SqlBackupInformationDto
                    {
                        DatabaseName = database.DatabaseName,
                        Hostname = database.Hostname,
                        Instance = database.Instance,
                        MakeFullBackup = true
                    });
                }
            }

            return fullBackupNeeded;
        }

        /// <summary>
        /// Returns every configured database that does not appear in databaseExceptions, matched on
        /// host/instance and name. An empty exception list yields all configured databases.
        /// RecoveryModel is not carried over into the backup entries.
        /// </summary>
        private List<SqlBackupInformationDto> GetDatabasesToBackup(
            List<SqlDatabaseInformationDto> databaseExceptions)
        {
            var databaseInformationFromWindowsAuthentication = GetAllConfiguredDatabases().ToList();
            var databasesBackup = new List<SqlBackupInformationDto>();

            foreach (var database in databaseInformationFromWindowsAuthentication)
            {
                if (databaseExceptions.FirstOrDefault(x => string.Equals(x.HostAndInstance, database.HostAndInstance, StringComparison.CurrentCultureIgnoreCase)
                                                           && string.Equals(x.DatabaseName, database.DatabaseName, StringComparison.CurrentCultureIgnoreCase)) == null)
                {
                    databasesBackup.Add(new SqlBackupInformationDto
                    {
                        DatabaseName = database.DatabaseName,
                        Hostname = database.Hostname,
                        Instance = database.Instance
                    });
                }
            }

            return databasesBackup;
        }

        /// <inheritdoc />
        public SqlMaintenanceSettingsDto GetDefaultSqlMaintenanceSettings()
        {
            // Builds fresh defaults with backup disabled and maps them for display; nothing is
            // persisted.
            var settings = SqlMaintenanceSettings.CreateDefaultWithBackupDisabled();
            var mapSettings = this._sqlMaintenanceSettingsMapper.MapSettingsToDto(settings);

            return mapSettings;

        }

        /// <inheritdoc />
        public void RestartSqlMaintenanceWorker()
        {
            _sqlMaintenanceWorker.Restart();
        }

        /// <inheritdoc />
        public IEnumerable<LogEntrySqlMaintenance> GetSqlMaintenanceLogEntries()
        {
            return _loggingHandler.GetAllLogEntries();
        }

        /// <inheritdoc />
        public IEnumerable<SqlMaintenanceInformation> GetSqlMaintenanceInformations()
        {
            return _sqlMaintenanceInformationManager.GetDatabaseInformation();
        }

        /// <inheritdoc />
        public IEnumerable<SqlDatabaseInformationDto> GetAllConfiguredDatabases()
        {
            // ToList materializes the projection, so the configured databases are read once, when
            // the call is made.
            return _sqlMaintenanceInformationManager.GetAllConfiguredDatabases().Select(database => new SqlDatabaseInformationDto
            {
                Instance = database.Instance,
                Hostname = database.Hostname,
                DatabaseName = database.DatabaseName,
                RecoveryModel = database.RecoveryModel
            }).ToList();
        }

        /// <inheritdoc />
        public void AddDatabaseToSqlMaintenanceExceptions(string connectionString)
        {
            // A null connection string is silently ignored, while an empty string is still passed
            // on to the manager.
            if (connectionString == null)
            {
                return;
            }

            _sqlMaintenanceSettingsManager.AddDatabaseException(connectionString);
        }

        /// <inheritdoc />
        public void RestartSqlMaintenanceWorkerWithoutPrepare()
        {
            _sqlMaintenanceWorker.RestartWithoutPrepare();
        }
        #endregion


        #region ISvcHostToSvc specific members
        public void RefreshUseOldLicenseMethodBool()
        {
            _licenseServiceSignalR.RefreshUseOldLicenseMethodBool();
        }
        #endregion

        #region IServerAppToServerSvc specific members
        /// <summary>
        /// Item1 of the returned tuple tells whether a SignalR connection is known for the machine;
        /// if so, the refresh goes over SignalR. If not, the WCF channel factory registered for
        /// that machine name is used instead.
        /// </summary>
        public void RefreshClientInfo(string machineName)
        {
            if (_connectionIdToClientStore.TryGetConnectionIdByName(machineName).Item1)
            {
                _serverSvcSignalR.RefreshClientInfo(machineName);
            }
            else
            {
                // The lock is held across the remote SendClientInfo call, so concurrent callers
                // wait until that call finishes or fails.
                lock (_clientChannelFactoriesLock)
                {
                    // The message is built inside the lambda, so the key list is only concatenated
                    // when trace logging is enabled. Each key is followed by a comma, including
                    // the last.
                    _log.Trace(m => m("ClientChannelFactories enthält: " + _clientChannelFactories.Keys.Aggregate("", (current, key) => current + key + ",")));

                    if (_clientChannelFactories.TryGetValue(machineName, out var clientChannelFactory))
                    {
                        try
                        {
                            ChannelHelper.Execute(clientChannelFactory.CreateChannel(), x =>
                            {
                                x.SendClientInfo();
                            });
                        }
                        catch (EndpointNotFoundException)
                        {
                            // Only EndpointNotFoundException is handed to
                            // OnEndpointNotFoundException; any other exception from the channel
                            // propagates to the caller.
                            OnEndpointNotFoundException(machineName);
                        }
                    }
                    else
                    {
                        _log.Trace(m => m("ClientChannelFactories enthält keinen Eintrag für " + machineName));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Mutates each ClientDto in place and returns the same list. If any of the four legacy
        /// names is present, one "API-Setup" entry is added and the legacy entries are removed. The
        /// software list is then reduced so that each name group with one of the listed publishers
        /// keeps a single entry, the one with the highest version.
        /// </summary>
        private List<ClientDto> UpgradeToSetupCollection(List<ClientDto> clientDtos)
        {
            // due to compatibility we have to add the new setups
            foreach (ClientDto clientDto in clientDtos)
            {
                if (clientDto.Software.Any(x => x.Name == "BusinessServicesHost" || x.Name == "KMG" || x.Name == "Picture Service" || x.Name == "KSA"))
                {
                    clientDto.Software.Add(new SharedContracts_.DataContracts.SoftwareDtoWithInstallPath
                    {
                        Name = "API-Setup",
                        Version = "1.0.0.0",
                        Publisher = "SYRATO EDV Ing. Büro GmbH"
                    });

                    // Removal runs after the add and "API-Setup" matches none of the removed
                    // names, so the new entry survives. It is added only once per client, even
                    // when several legacy names are present.
                    clientDto.Software.RemoveAll(x => x.Name == "BusinessServicesHost" || x.Name == "KMG" || x.Name == "Picture Service" || x.Name == "KSA");
                }

                // GroupBy keeps groups in the order their names first appear, so the rebuilt list
                // keeps the original ordering of names.
                var group = clientDto.Software.GroupBy(x => x.Name).ToList();
                var newSoftware = new List<SharedContracts_.DataContracts.SoftwareDtoWithInstallPath>();
                foreach (var entryGroup in group)
                {
                    try
                    {
                        //since we now have multiple software with the same name
                        if (entryGroup.Any(x =>
                                x.Publisher == "SYRATO EDV Ing. Büro GmbH"
                                || x.Publisher == "GCS Garage + Carrosserie System GmbH"
                                || x.Publisher == "EurotaxGlass's Österreich GmbH"))
                        {
                            //reduce it to the newes versions, based on versions numbers
                            var maxValue = entryGroup.MaxBy(x => new Version(x.Version))
                                .FirstOrDefault();
                            newSoftware.Add(maxValue);
                        }
                        else
                        {
                            //just add them without change
                            newSoftware.AddRange(entryGroup.Select(s => s));
                        }
                    }
                    catch (Exception e)
                    {
                        // If any version string in a group cannot be parsed, the Version
                        // constructor throws. The whole group is then left out of newSoftware, and
                        // only a trace entry records it.
                        _log.Trace(m => m("Fehler beim Sortieren nach Versionsnummer."), e);
                    }
                }

                // Replaces the client's software with the rebuilt list, which drops any group that
                // failed above.
                clientDto.Software = newSoftware;
            }

            return clientDtos;
        }

    }
}
