using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core;
using System.Linq;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.DatabaseTools;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.TSE;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using Xunit;

namespace SYRATO.SELLEZO.DataAccess.Tests
{
    /// <summary>
    /// Every data-access job through ICommandProcessor/IQueryProcessor on the SQL Server stand-in.
    /// The tests share one database and run one after another; each uses its own names.
    /// </summary>
    [Collection("DataAccess")]
    public class DataAccessTests
    {
        private readonly ICommandProcessor _commands;
        private readonly IQueryProcessor _queries;

        public DataAccessTests(DataAccessFixture fixture)
        {
            _commands = fixture.Commands;
            _queries = fixture.Queries;
        }

        [Fact]
        public void Database_is_created_from_the_model_and_describes_itself()
        {
            Assert.Equal("SellezoDataAccessTests", _queries.Process(new GetSellezoDatabaseNameQuery()));
            var info = _queries.Process(new GetSellezoDatabaseInformationQuery());
            Assert.Equal("SellezoDataAccessTests", info.DatabaseName);
            Assert.Equal("127.0.0.1,1433", info.Hostname);
            Assert.Equal(string.Empty, info.Instance);
            Assert.False(string.IsNullOrEmpty(_queries.Process(new GetSellezoSqlServerNameQuery())));
            Assert.Equal("Microsoft SQL Server", _queries.Process(new GetSqlServerVersionInformationsQuery()).Single().ProductName);
        }

        [Fact]
        public void Users_roles_and_permissions()
        {
            var id = _commands.Process(new AddUserCommand(new UserDto
            {
                Username = "MMuster", Password = "Geheim1", LastName = "Muster", PreName = "Max", Salutation = "Herr",
                UserLanguage = "de", VcsUserId = 7, JpsResourceKeyDto = new JpsResourceKeyDto { CompanyId = 1, ResourceId = 3 }
            }));
            Assert.NotEqual(Guid.Empty, id);
            Assert.Throws<DuplicateNameException>(() => _commands.Process(new AddUserCommand(new UserDto { Username = "MMuster", Password = "x", LastName = "a", PreName = "b", Salutation = "c", UserLanguage = "de" })));

            _commands.Process(new AddRoleCommand("Kassierer"));
            var role = _queries.Process(new RolesQuery()).Single(x => x.Name == "Kassierer");
            _commands.Process(new AddUserRolesCommand(id, new[] { role }));
            _commands.Process(new AddOrUpdateRolePermissionsCommand(role, new ApplicationDto { Id = 9000 },
                new[] { new RolePermissionDto { PermissionId = DataAccessFixture.PermissionId, IsGranted = true } }));

            // Name lookup ignores case; roles, permissions and the JPS key come along.
            var user = _queries.Process(new UserByUsernameQuery("mmuster"));
            Assert.Equal(id, user.Id);
            Assert.True(BCrypt.Net.BCrypt.Verify("Geheim1", user.Password));
            Assert.Equal(3, user.JpsResourceKeyDto.ResourceId);
            Assert.Equal("Kassierer", user.Roles.Single().Name);
            Assert.True(user.Permissions.Single().IsGranted);
            Assert.Equal(id, _queries.Process(new UsersQuery()).Single(x => x.Username == "MMuster").Id);
            Assert.Equal("Kasse", _queries.Process(new UserPermissionsByIdQuery(id)).Single().Name);
            var rolePermission = _queries.Process(new RolePermissionsByRoleAndApplicationQuery(role, new ApplicationDto { Id = 9000 })).Single();
            Assert.Equal("VCS/Kasse", rolePermission.Path);
            Assert.Equal(id, _queries.Process(new RoleUsersByIdQuery(role.Id)).Single().Id);
            Assert.DoesNotContain(_queries.Process(new UserRolesToAddByIdQuery(id)), x => x.Id == role.Id);

            _commands.Process(new UpdateUserPasswordCommand(id, "Neu2"));
            Assert.True(BCrypt.Net.BCrypt.Verify("Neu2", _queries.Process(new UserByUsernameQuery("MMuster")).Password));
            _commands.Process(new ChangeRoleNameCommand("Kasse", role.Id));
            var renamed = _queries.Process(new UserRolesByIdQuery(id)).Single();
            Assert.Equal("Kasse", renamed.Name);
            // A role is matched by id and name, so the old name no longer removes it.
            Assert.Throws<ObjectNotFoundException>(() => _commands.Process(new RemoveUserRoleCommand(id, role)));
            _commands.Process(new RemoveUserRoleCommand(id, renamed));
            Assert.Empty(_queries.Process(new UserRolesByIdQuery(id)));
            _commands.Process(new DeleteRoleCommand(role.Id));
            _commands.Process(new RemoveUserCommand(id));
            Assert.Null(_queries.Process(new UserByIdQuery(id)));
            Assert.Throws<ObjectNotFoundException>(() => _commands.Process(new RemoveUserCommand(id)));
        }

        private static ClientDto Client(string name, string cpu, params string[] software) => new ClientDto
        {
            MachineName = name, UserName = "kasse", OsName = "Windows 10", LastRefresh = DateTime.Now, NetFrameworkVersion = 528040,
            Hardware = new HardwareDto { CpuName = cpu, NumberOfCores = "4", NumberOfLogicalProcessors = "8", TotalMemory = "16 GB" },
            Network = new NetworkDto { IpAddress = "10.0.0.5", MacAddress = "00-11", NetworkList = new List<NetworkInfoDto> { new NetworkInfoDto { Name = "LAN" } } },
            Security = new SecurityDto { WindowsFirewallEnabled = true, AntivirusSoftware = new[] { "Defender" }, ThirdPartyFirewalls = new[] { new FirewallDto { Name = "FW", Enabled = true } } },
            Software = software.Select(x => new SoftwareDtoWithInstallPath { Name = x, Version = "9.2.0.1", Publisher = "SYRATO EDV Ing. Büro GmbH", InstallLocation = @"C:\VCS" }).ToList()
        };

        [Fact]
        public void Clients_are_stored_updated_listed_and_deleted()
        {
            _commands.Process(new AddOrUpdateClientCommand(Client("PC-A", "i5", "Vehicle Calculation System")));
            _commands.Process(new AddOrUpdateClientCommand(Client("PC-B", "i7", "Vehicle Calculation System", "KSA")));
            // The second snapshot of a machine replaces hardware, network and security.
            _commands.Process(new AddOrUpdateClientCommand(Client("PC-A", "i9", "Vehicle Calculation System")));
            // A version that is a single number ranks below the dotted one.
            var older = Client("PC-C", "i3", "Vehicle Calculation System");
            older.Software.First().Version = "5";
            _commands.Process(new AddOrUpdateClientCommand(older));
            var clients = _queries.Process(new ClientsQuery()).Where(x => x.MachineName.StartsWith("PC-")).ToList();
            var a = clients.Single(x => x.MachineName == "PC-A");
            Assert.Equal("i9", a.Hardware.CpuName);
            Assert.Equal("LAN", a.Network.NetworkList.Single().Name);
            Assert.Equal("Defender", a.Security.AntivirusSoftware.Single());
            Assert.Equal(@"C:\VCS", a.Software.Single().InstallLocation);
            Assert.Contains("PC-B", _queries.Process(new GetClientNamesQuery()));
            // No handler writes install reports, so none is waiting to be sent.
            Assert.Empty(_queries.Process(new GetUnsendInstallReportsQuery()));
            Assert.Contains("Vehicle Calculation System", _queries.Process(new GetUsedSyratoProductsQuery()));
            Assert.Equal("9.2.0.1", _queries.Process(new GetUsedSyratoProductsByActiveClientsQuery()).Single(x => x.Name == "Vehicle Calculation System").Version);
            Assert.Equal(new Version(9, 2, 0, 1), _queries.Process(new GetProductVersionsByApplicationIdQuery(9000)).Single());

            _commands.Process(new AddOrUpdateTaskEventRecordCommand(new TaskEventRecordDto { Id = Guid.NewGuid(), MachineName = "PC-A", TaskName = "Update", TimeStamp = DateTime.Now, Xml = "<x/>" }));
            _commands.Process(new DeleteClientCommand("PC-A"));
            _commands.Process(new DeleteClientCommand("PC-C"));
            // The software row PC-A shared with PC-B stays for PC-B.
            Assert.Equal("Vehicle Calculation System", _queries.Process(new ClientsQuery()).Single(x => x.MachineName == "PC-B").Software.First().Name);
            Assert.DoesNotContain("PC-A", _queries.Process(new GetClientNamesQuery()));
            Assert.Throws<ObjectNotFoundException>(() => _commands.Process(new DeleteClientCommand("PC-A")));
            // Software that no other client uses goes with the last client.
            _commands.Process(new DeleteClientCommand("PC-B"));
            Assert.DoesNotContain("KSA", _queries.Process(new GetUsedSyratoProductsQuery()));
        }

        [Fact]
        public void Scheduled_client_updates()
        {
            Guid one = Guid.NewGuid(), two = Guid.NewGuid();
            var time = new DateTime(2026, 1, 2, 3, 0, 0);
            _commands.Process(new AddClientScheduledUpdatesCommand("PC-S", time, new[] { Guid.NewGuid() }));
            // Scheduling again replaces the machine's entries, whatever the case of its name.
            _commands.Process(new AddClientScheduledUpdatesCommand("pc-s", time, new[] { one, two }));
            Assert.Equal(new[] { one, two }.OrderBy(x => x), _queries.Process(new GetClientScheduledUpdatesQuery("pc-s")).OrderBy(x => x));
            var all = _queries.Process(new GetAllClientScheduledUpdatesQuery()).Single(x => x.MachineName == "pc-s");
            Assert.Equal((DateTime?)time, all.ScheduledTime);
            _commands.Process(new RemoveClientScheduledUpdateCommand("pc-s", one));
            Assert.Equal(two, _queries.Process(new GetClientScheduledUpdatesQuery("pc-s")).Single());
            Assert.Null(_queries.Process(new GetClientScheduledUpdatesQuery("PC-NONE")));
        }

        [Fact]
        public void File_informations()
        {
            var id = Guid.NewGuid();
            var dto = new FileInformationDto { Id = id, FileName = "VcsSetup.exe", CompanyName = "SYRATO", FileMajorPart = 9, FileMinorPart = 2, Size = 1234, Sha256Hash = new byte[32], Parameters = "/s" };
            _commands.Process(new AddOrUpdateFileInformationCommand(dto));
            dto.Parameters = "/quiet";
            _commands.Process(new AddOrUpdateFileInformationCommand(dto));
            var stored = _queries.Process(new FileInformationsQuery()).Single(x => x.Id == id);
            Assert.Equal("/quiet", stored.Parameters);
            Assert.Equal(1234, stored.Size);
            _commands.Process(new RemoveFileInformationCommand(id));
            Assert.DoesNotContain(_queries.Process(new FileInformationsQuery()), x => x.Id == id);
            Assert.Throws<ObjectNotFoundException>(() => _commands.Process(new RemoveFileInformationCommand(id)));
        }

        [Fact]
        public void Protocols_are_added_listed_cleaned_and_cleared()
        {
            _commands.Process(new ClearProtocolsCommand());
            _commands.Process(new AddProtocolEntryCommand(new ProtocolDto { MachineName = "PC-P", Action = "Install", TimeStamp = DateTime.Now.AddYears(-2), Status = ClientStatus.Disconnected }));
            _commands.Process(new AddProtocolEntryCommand(new ProtocolDto { MachineName = "PC-P", Action = "Update", TimeStamp = DateTime.Now }));
            Assert.Equal(new[] { "Update", "Install" }, _queries.Process(new ProtocolsQuery()).Select(x => x.Action));
            Assert.Equal(ClientStatus.Disconnected, _queries.Process(new ProtocolsQuery()).Last().Status);
            // The clean-up at start deletes entries older than one year.
            _commands.Process(new DeleteProtocolsCommand());
            Assert.Equal("Update", _queries.Process(new ProtocolsQuery()).Single().Action);
            _commands.Process(new ClearProtocolsCommand());
            Assert.Empty(_queries.Process(new ProtocolsQuery()));
        }

        [Fact]
        public void Osa_registration_and_email_addresses()
        {
            var osa = Guid.NewGuid();
            _commands.Process(new AddOsaRegistrationCommand(new OsaRegistration { Osa = osa, Name = "Autohaus", Street = "Hauptstr. 1", Postal = "1010", City = "Wien" }));
            _commands.Process(new SaveEmailCommand("info@example.org", "tech@example.org", "updates@example.org"));
            Assert.Equal("tech@example.org", _queries.Process(new GetTechEmailQuery()));
            // Updating the registration keeps the addresses of the old row.
            _commands.Process(new UpdateOsaRegistrationCommand(new OsaRegistration { Osa = osa, Name = "Autohaus Neu" }));
            var registration = _queries.Process(new GetOsaRegistrationQuery());
            Assert.Equal("Autohaus Neu", registration.Name);
            Assert.Equal("Wien", registration.City);
            Assert.Equal("info@example.org", _queries.Process(new GetEmailQuery()));
            Assert.Equal("updates@example.org", _queries.Process(new GetUpdatesEmailQuery()));
        }

        [Fact]
        public void Acceptance_protocols()
        {
            _commands.Process(new AddAcceptanceProtocolCommand(new AcceptanceProtocol
            {
                Description = "Abnahme",
                FailedAcceptanceProtocols = new[] { new FailedAcceptanceProtocol { TestDescription = "Drucker" } },
                SuccessfulAcceptanceProtocols = new[] { new SuccessfulAcceptanceProtocol { TestDescription = "Kasse" } }
            }));
            var stored = _queries.Process(new GetAllAcceptanceProtocolsQuery()).Single();
            Assert.Equal("Drucker", stored.FailedAcceptanceProtocols.Single().TestDescription);
            // Created is filled by the database.
            Assert.True(stored.Created > DateTime.Now.AddDays(-1));
            _commands.Process(new DeleteAllAcceptanceProtocolsCommand());
            Assert.Empty(_queries.Process(new GetAllAcceptanceProtocolsQuery()));
        }

        [Fact]
        public void Languages_offline_cache_and_system_info()
        {
            _commands.Process(new AddOrUpdateLanguagesForTranslationCommand(new[] { new LanguageForTranslation { LanguageCode = "en" } }));
            _commands.Process(new AddOrUpdateLanguagesForTranslationCommand(new[] { new LanguageForTranslation { LanguageCode = "de" }, new LanguageForTranslation { LanguageCode = "fr" } }));
            Assert.Equal(new[] { "de", "fr" }, _queries.Process(new GetActiveLanguagesForTranslationQuery()).Select(x => x.LanguageCode).OrderBy(x => x));
            _commands.Process(new AddOrUpdateOfflineCacheCommand("Products", "[1]"));
            _commands.Process(new AddOrUpdateOfflineCacheCommand("Products", "[2]"));
            Assert.Equal("[2]", _queries.Process(new GetOfflineCacheByNameQuery("Products")));
            Assert.Null(_queries.Process(new GetOfflineCacheByNameQuery("Unbekannt")));
            _commands.Process(new AddSystemInfoCommand("{\"Cpu\":\"i5\"}"));
        }

        [Fact]
        public void License_assignments_restrictions_and_option()
        {
            var userId = _commands.Process(new AddUserCommand(new UserDto { Username = "Lizenz", Password = "x", LastName = "L", PreName = "L", Salutation = "Frau", UserLanguage = "de" }));
            _commands.Process(new AddLicenseAssignmentCommand(9000, userId));
            _commands.Process(new AddLicenseAssignmentCommand(9001, userId));
            _commands.Process(new RemoveLicenseAssignmentCommand(9001, userId));
            Assert.Equal(9000, _queries.Process(new LicenseAssignmentsQuery()).Single(x => x.UserId == userId).ProductId);
            Assert.Throws<ObjectNotFoundException>(() => _commands.Process(new RemoveLicenseAssignmentCommand(9001, userId)));
            _commands.Process(new RemoveAllLicenseAssignmentsCommand(userId));
            _commands.Process(new AddLicenseAssignmentCommand(9000, userId));
            _commands.Process(new ClearLicenseAssignmentsCommand());
            Assert.Empty(_queries.Process(new LicenseAssignmentsQuery()));

            _commands.Process(AddLicenseRestrictionsCommand.Create(new List<LicenseWithRestrictions>
            {
                new LicenseWithRestrictions { LicenseId = 500, Restrictions = new List<LicenseRestriction> { new LicenseRestriction { Condition = "MMuster", Restricted = true }, new LicenseRestriction { Condition = "Eva", Restricted = true } } }
            }));
            Assert.True(_queries.Process(LoadRestrictionOptionQuery.Create(500)));
            _commands.Process(DeleteSingleLicenseRestrictionCommand.Create(500, "mmuster"));
            Assert.Equal("Eva", _queries.Process(GetLicenseRestrictionsQuery.Create(500)).Restrictions.Single().Condition);
            _commands.Process(new ApplyLicenseRestrictionsForProductGroupCommand(500, new[] { 500, 501 }));
            Assert.Equal("Eva", _queries.Process(new GetLicensesRestrictionsQuery()).Single(x => x.LicenseId == 501).Restrictions.Single().Condition);
            _commands.Process(SaveRestrictionOptionCommand.Create(501, false));
            Assert.False(_queries.Process(LoadRestrictionOptionQuery.Create(501)));
            Assert.Null(_queries.Process(GetLicenseRestrictionsQuery.Create(502)));
        }

        [Fact]
        public void Connections_and_the_default_connection()
        {
            _commands.Process(new AddOrUpdateConnectionCommand(new ConnectionBase("VCS", 9000, "Data Source=a")));
            _commands.Process(new AddOrUpdateConnectionCommand(new ConnectionBase("VCS", 9000, DataAccessFixture.VcsConnectionString)));
            _commands.Process(new AddOrUpdateConnectionCommand(new ConnectionBase("VCS2", 9000, "Data Source=b")));
            _commands.Process(new AddOrUpdateDefaultConnectionCommand(new ConnectionBase("VCS", 9000, null)));
            var connections = _queries.Process(new GetConnectionInfosQuery()).ToList();
            Assert.True(connections.Single(x => x.Name == "VCS").IsDefault);
            Assert.Equal(DataAccessFixture.VcsConnectionString, connections.Single(x => x.Name == "VCS").ConnectionString);
            Assert.False(connections.Single(x => x.Name == "VCS2").IsDefault);
            Assert.Throws<InvalidOperationException>(() => _commands.Process(new AddOrUpdateDefaultConnectionCommand(new ConnectionBase("Fehlt", 9000, null))));
            // Deleting the default connection deletes its default entry too.
            _commands.Process(new DeleteConnectionCommand("VCS"));
            Assert.DoesNotContain(_queries.Process(new GetConnectionInfosQuery()), x => x.IsDefault);
            Assert.Throws<ObjectNotFoundException>(() => _commands.Process(new DeleteConnectionCommand("VCS")));
            _commands.Process(new DeleteConnectionCommand("VCS2"));
        }

        [Fact]
        public void Tse_archive()
        {
            Assert.Equal(DateTime.MinValue, _queries.Process(new GetLastTseArchiveDateQuery(1, "KT-1")));
            _commands.Process(new AddTseDataCommand(new TseArchiveDto { CompanyId = 1, CashTerminalSerialNumber = "KT-1", FromDate = new DateTime(2026, 3, 1), ToDate = new DateTime(2026, 3, 31), TseData = new byte[] { 1, 2, 3 } }));
            Assert.Equal(DateTime.Today, _queries.Process(new GetLastTseArchiveDateQuery(1, "KT-1")));
            var export = _queries.Process(new GetTseProtocolEntryInfosForExportByDateQuery(1, "KT-1", new DateTime(2026, 2, 1), new DateTime(2026, 4, 1))).Single();
            Assert.Equal(new byte[] { 1, 2, 3 }, export.TseData);
            Assert.Empty(_queries.Process(new GetTseProtocolEntryInfosByDateQuery(1, "KT-1", new DateTime(2026, 4, 1), new DateTime(2026, 5, 1))));
        }

        [Fact]
        public void Sql_maintenance_settings()
        {
            Assert.Null(_queries.Process(new GetSqlMaintenanceSettingsQuery()));
            _commands.Process(SaveSqlMaintenanceSettingsCommand.Create("{\"BackupEnabled\":false}"));
            _commands.Process(SaveSqlMaintenanceSettingsCommand.Create("{\"BackupEnabled\":true}"));
            Assert.Equal("{\"BackupEnabled\":true}", _queries.Process(new GetSqlMaintenanceSettingsQuery()));
        }

        [Fact]
        public void Vcs_company_description_osa_id_and_users()
        {
            var vcs = DataAccessFixture.VcsConnectionString;
            Assert.Equal(Guid.Empty, _queries.Process(new GetOsaIdQuery()));
            Assert.Equal("Max Mustermann GmbH", _queries.Process(new GetDescriptionQuery()));
            var osa = Guid.NewGuid();
            _commands.Process(new CreateVcsGuidCommand(osa));
            Assert.Equal(osa, _queries.Process(new GetOsaIdQuery()));
            // A stored OSA id is kept; the default (Mustermann) names are replaced.
            _commands.Process(new UpdateVcsCompanyDescriptionCommand(vcs, new VcsCompanyDescription { CompanyDescription = "Autohaus Berger", Street = "Ring 2", PostalCode = "8010", City = "Graz", OsaId = Guid.NewGuid() }));
            var description = _queries.Process(new GetVcsCompanyDescriptionQuery(vcs));
            Assert.Equal("Autohaus Berger", description.CompanyDescription);
            Assert.Equal("Graz", description.City);
            Assert.Equal(osa, description.OsaId);
            var jps = _queries.Process(new GetJpsUsersQuery()).Single();
            Assert.Equal("Werkstatt Max", jps.Name);
            Assert.Equal("Autohaus Berger", jps.CompanyDescription);
            Assert.Equal("Werkstatt Max", _queries.Process(new UserNamesByResourceKeysQuery(new[] { new SYRATO.AuthenticationClientShared_.DataContracts.JpsResourceKey { CompanyId = 1, ResourceId = 3 } })).Single().FullName);
            Assert.Equal("TSE-1", _queries.Process(new GetTseConfigurationsQuery()).Single().TseSerialNo);
            Assert.Equal(new DateTime(2026, 1, 1), _queries.Process(new GetTseStartInfosQuery()).Single().StartDate);
            // The highest version by its numeric parts, not by text.
            var vxs = _queries.Process(new GetVxsInformationsQuery(osa));
            Assert.Equal("10.1.0.1", vxs.VxsVersion);
            Assert.Equal(1, vxs.CompanyCont);
            var users = _queries.Process(new GetVcsUsersQuery());
            // An empty signature falls back to the short name; inactive staff is left out.
            Assert.Equal("MM", users.Single().Name);
            Assert.Equal(new[] { "PC-1", "PC-2" }, _queries.Process(new GetPcsAffectedBySyratoQuery()).Select(x => x.Name).OrderBy(x => x));
            _commands.Process(new DeleteFromApplogByMachineNameCommand("PC-1"));
            Assert.Equal("PC-2", _queries.Process(new GetPcsAffectedBySyratoQuery()).Single().Name);
            Assert.Equal("KT-1", _queries.Process(new GetActiveCashTerminalDetailsQuery()).Single().SerialNumber);
            Assert.False(_queries.Process(new CheckIfVcsIsInGermanyQuery()));
            _commands.Process(new WriteSellezoRequiredFlagCommand(true));
            using (var connection = new System.Data.SqlClient.SqlConnection(vcs))
            using (var command = new System.Data.SqlClient.SqlCommand("SELECT ApPaNumericValue FROM ApplicationParameters WHERE ApPaApplicationID = 1 AND ApPaParameterID = 205", connection))
            {
                connection.Open();
                Assert.Equal(1.0, Convert.ToDouble(command.ExecuteScalar()));
            }
        }

        [Fact]
        public void Database_tools()
        {
            var vcs = DataAccessFixture.VcsConnectionString;
            Assert.True(_queries.Process(new CheckIsVcsDatabaseQuery(vcs)));
            Assert.False(_queries.Process(new CheckIsVcsDatabaseQuery(DataAccessFixture.Server + "Initial Catalog=SellezoDataAccessTests")));
            Assert.True(_queries.Process(new IsCashTerminalResetNeededQuery(vcs)));
            Assert.Equal("OK", _queries.Process(new CheckDatabaseQuery(vcs)));
            Assert.Equal("OK", _commands.Process(new BackupDatabaseCommand(vcs)));
            Assert.NotNull(_queries.Process(new GetLastBackupDateQuery(vcs)));
            Assert.False(string.IsNullOrEmpty(_queries.Process(new GetDatabaseSizeQuery(vcs))));
            // A server that cannot be reached gives no date and no size instead of an error.
            Assert.Null(_queries.Process(new GetLastBackupDateQuery("Data Source=127.0.0.1,1;Initial Catalog=x;Connect Timeout=2")));
        }
    }
}
