using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json.Linq;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;
using Xunit;
using static ServerService.Tests.ServerFixture;

namespace ServerService.Tests
{
    /// <summary>
    /// Roles and permissions, languages, licensing, OSA and customer data with the transmissions to the Online License
    /// Service stand-in (which refuses), the mail to the mail-service stand-in, and the server configuration: each through
    /// the ServerApp's pipe or the licence pipe, as the web app and the SYRATO programs call them.
    /// </summary>
    [Collection("Server")]
    public class ConfigurationAndLicensingTests
    {
        private const string Server = "Data Source=127.0.0.1,1433;User ID=sa;Password=Sellezo-Test-1;Connect Timeout=15;";
        private readonly ServerFixture _server;

        public ConfigurationAndLicensingTests(ServerFixture server)
        {
            _server = server;
        }

        private static TResult License<TResult>(Func<ILicenseService, TResult> call) =>
            ChannelFactoryBuilder.GetPipeFactory<ILicenseService>(ServiceAddresses.LicenseServicePipeUri).CreateChannel().Execute(call);

        private string Stored(string file) => File.Exists(Path.Combine(_server.State, file)) ? File.ReadAllText(Path.Combine(_server.State, file)) : string.Empty;

        /// <summary>The customer's registration, which the licence service and every transmission name the site by.</summary>
        internal static void EnsureOsaRegistration()
        {
            if (ServerApp(x => x.GetOsaRegistration()).Osa == Guid.Empty)
                ServerApp(x => x.SaveOsaRegistration(new OsaRegistration { Osa = Guid.NewGuid(), Name = "Autohaus Test", Street = "Hauptstr. 1", Postal = "8010", City = "Graz" }));
        }

        /// <summary>
        /// The tables the server reads in the VCS database (default connection of 9000): the application log of the SYRATO
        /// programs and the VCS security users. A default that another test set is used as it is.
        /// </summary>
        private static string VcsDatabase()
        {
            var admin = ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient);
            var vcs = admin.CreateChannel().Execute(x => x.GetDefaultConnectionString(9000));
            if (string.IsNullOrEmpty(vcs))
            {
                vcs = Server + "Initial Catalog=H24Vcs";
                Execute(Server + "Initial Catalog=master", "IF DB_ID('H24Vcs') IS NULL CREATE DATABASE [H24Vcs]");
                admin.CreateChannel().Execute(x => x.AddOrUpdateConnection(new ConnectionBase("H24 VCS", 9000, vcs)));
                admin.CreateChannel().Execute(x => x.SetAsDefaultConnection("H24 VCS"));
            }

            if (Scalar(vcs, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'AppLog'") == 0)
                Execute(vcs, @"CREATE TABLE AppLog (ApLComputerName nvarchar(50), ApLAppName nvarchar(50), ApLComputerIP nvarchar(50), ChangeDate datetime);
CREATE TABLE SecurityUser (SeUsID int, SeUsName nvarchar(50), SeUsDelFlag int);
INSERT INTO SecurityUser VALUES (1, 'MEIER', 0), (2, 'KRAUSE', 0), (3, 'ALT', 1);");
            return vcs;
        }

        private static void Execute(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static int Scalar(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        [Fact]
        public void Role_is_renamed_and_the_pcs_permissions_it_grants_reach_its_users()
        {
            ServerApp(x => x.AddRole("H24Werkstatt"));
            var role = ServerApp(x => x.GetRoles()).Single(r => r.Name == "H24Werkstatt");
            ServerApp(x => x.ChangeRoleName("H24Meister", role.Id));
            ServerApp(x => x.ChangeRoleName("H24Unbekannt", Guid.NewGuid()));
            var roles = ServerApp(x => x.GetRoles()).Select(r => r.Name).ToList();
            Assert.DoesNotContain("H24Werkstatt", roles);
            Assert.DoesNotContain("H24Unbekannt", roles);
            role = ServerApp(x => x.GetRoles()).Single(r => r.Id == role.Id);
            Assert.Equal("H24Meister", role.Name);

            // Only products that own a permission in PCSv2 are offered; JPS has none.
            var vcs = ServerApp(x => x.GetApplications()).Single(a => a.Id == 196000);
            Assert.DoesNotContain(ServerApp(x => x.GetApplications()), a => a.Name == "JPS");
            var permissions = ServerApp(x => x.GetRolePermissions(role, vcs)).ToList();
            Assert.Equal(new[] { "VCS/Einstellungen", "VCS/Programmstart" }, permissions.Select(p => p.Path));
            Assert.Equal(new[] { false, true }, permissions.Select(p => p.IsGranted));

            permissions[0].IsGranted = true;
            ServerApp(x => x.UpdateRolePermissions(role, vcs, permissions));
            Assert.All(ServerApp(x => x.GetRolePermissions(role, vcs)), p => Assert.True(p.IsGranted));

            var user = ServerApp(x => x.AddUser(new UserDto { Username = "h24meister", Password = "Geheim-24", Salutation = "Herr", PreName = "Max", LastName = "Meister", UserLanguage = "de" }));
            Assert.Empty(ServerApp(x => x.GetEffectiveUserPermissions(user)));
            ServerApp(x => x.AddUserRoles(user, new[] { role }));
            Assert.Contains(ServerApp(x => x.GetEffectiveUserPermissions(user)), p => p.Name == "Einstellungen" && p.IsGranted && p.ApplicationName == "VCS");
            ServerApp(x => x.RemoveUser(user));
        }

        [Fact]
        public void Languages_for_translation_are_the_ones_last_saved()
        {
            ServerApp(x => x.UpdateLanguagesForTranslation(new[] { new LanguageForTranslation { LanguageCode = "fr" }, new LanguageForTranslation { LanguageCode = "xx" } }));
            var languages = ServerApp(x => x.GetLanguagesWithActiveFlag()).ToList();
            // Every language PCSv2 supports, ordered by name; a code PCSv2 does not know is not listed.
            Assert.Equal(new[] { "English", "French", "German" }, languages.Select(l => l.Language.Name));
            Assert.Equal(new[] { "fr" }, languages.Where(l => l.IsActive).Select(l => l.Language.Shortcut));

            ServerApp(x => x.UpdateLanguagesForTranslation(new[] { new LanguageForTranslation { LanguageCode = "de" }, new LanguageForTranslation { LanguageCode = "en" } }));
            Assert.Equal(new[] { "en", "de" }, ServerApp(x => x.GetLanguagesWithActiveFlag()).Where(l => l.IsActive).Select(l => l.Language.Shortcut));
        }

        [Fact]
        public void Concurrent_user_restrictions_are_kept_per_licence_and_merged_with_the_vcs_and_tcs_users()
        {
            VcsDatabase();
            ServerApp(x => x.SaveConcurrentUserRestriction(196101, "meier", true, true));
            ServerApp(x => x.SaveConcurrentUserRestriction(196101, "HUBER", true, true));
            ServerApp(x => x.SaveConcurrentUserRestriction(196101, "WEBER", true, true));
            ServerApp(x => x.SaveConcurrentUserRestriction(196101, "WEBER", false, true));

            Assert.Equal(new[] { "meier", "HUBER" }, ServerApp(x => x.GetConcurrentUsersFreeEntry(196101)).Select(u => u.Condition).OrderByDescending(c => c));
            // VCS: the security users not deleted, active when restricted (case-insensitive), then restrictions without a user.
            var vcs = ServerApp(x => x.GetConcurrentUsersVcs(196101)).Select(u => u.Condition + "=" + u.Active).ToList();
            Assert.Equal(new[] { "MEIER=True", "KRAUSE=False", "HUBER=True" }, vcs);
            // TCS: the users the caller sends; a blank name is dropped.
            var tcs = ServerApp(x => x.GetConcurrentUsersTcs(196101, new List<TcsUserDto> { new TcsUserDto { Name = "Huber" }, new TcsUserDto { Name = " " }, new TcsUserDto { Name = "Lang" } }));
            Assert.Equal(new[] { "Huber=True", "Lang=False", "meier=True" }, tcs.Select(u => u.Condition + "=" + u.Active));
            Assert.Empty(ServerApp(x => x.GetConcurrentUsersFreeEntry(196102)));

            ServerApp(x => x.SaveConcurrentRestrictionOption(196101, true));
            Assert.True(ServerApp(x => x.GetConcurrentRestrictionOption(196101)));
            ServerApp(x => x.SaveConcurrentRestrictionOption(196101, false));
            Assert.False(ServerApp(x => x.GetConcurrentRestrictionOption(196101)));
        }

        [Fact]
        public void Restrictions_of_a_licence_are_copied_to_the_licences_of_its_product_groups()
        {
            Assert.Equal(new[] { "VCS Werkstatt", "VCS Kasse" }, ServerApp(x => x.GetLicenseProductGroups()).Select(g => g.Name));
            ServerApp(x => x.SaveConcurrentUserRestriction(196000, "ALTBESTAND", true, false));

            // A licence without restrictions has nothing to copy: the server logs the failure and changes nothing.
            ServerApp(x => x.ApplyLicenseRestrictionsForProductGroup(196020));
            Assert.Contains("[SYRATO.SELLEZO.ServerService_.ServerSvc.ApplyLicenseRestrictionsForProductGroup] Sequence contains no", _server.Log);
            Assert.Equal("ALTBESTAND", ServerApp(x => x.GetConcurrentUsersFreeEntry(196000)).Single().Condition);

            // 196010 is in both groups: 196000 and 196020 get its restrictions, 196000 loses its own.
            ServerApp(x => x.SaveConcurrentUserRestriction(196010, "KASSE1", true, true));
            ServerApp(x => x.SaveConcurrentUserRestriction(196010, "KASSE2", true, true));
            ServerApp(x => x.ApplyLicenseRestrictionsForProductGroup(196010));
            foreach (var licence in new[] { 196000, 196020 })
                Assert.Equal(new[] { "KASSE1", "KASSE2" }, ServerApp(x => x.GetConcurrentUsersFreeEntry(licence)).Select(u => u.Condition).OrderBy(c => c));
        }

        [Fact]
        public void Licence_pipe_refuses_registration_package_and_assignments_while_no_signed_package_exists()
        {
            EnsureOsaRegistration();
            // The Online License Service (stand-in) refuses the registration and the package; no package is stored here.
            Assert.Equal("Forbidden", Assert.Throws<FaultException<ExceptionDetail>>(() => License(x => x.RegisterOsa(ServerApp(y => y.GetOsaRegistration())))).Message);
            Assert.Equal("Forbidden", Assert.Throws<FaultException<ExceptionDetail>>(() => License(x => x.RegisterSellezoLicenseServer())).Message);
            var registration = License(x => x.GetRegistration());
            Assert.Equal(ServerFixture.SellezoId, registration.SellezoId);
            Assert.Equal(ServerApp(x => x.GetOsaRegistration()).Osa, registration.OsaId);
            Assert.Equal(ServerFixture.SellezoId, ServerApp(x => x.GetOsaSellezoIds()).SellezoId);

            const string noPackage = "Es steht kein Lizenzpaket zur Verfügung, oder das Lizenzpaket ist ungültig.";
            Assert.Equal(noPackage, Assert.ThrowsAny<FaultException>(() => License(x => x.CountLicenses(196000))).Message);
            Assert.Equal(noPackage, Assert.ThrowsAny<FaultException>(() => License(x => x.GetLicenseInfos())).Message);
            Assert.Equal(noPackage, Assert.ThrowsAny<FaultException>(() => License(x => { x.AssignLicense(196000, Guid.NewGuid()); return 0; })).Message);
            Assert.Equal(noPackage, Assert.ThrowsAny<FaultException>(() => License(x => x.GetProductLicenseInfoWithAssignments(196000))).Message);
            Assert.Empty(License(x => x.GetLicensedProducts(Guid.NewGuid())));
            Assert.False(License(x => x.UseOldLicenseMethod()));
            Assert.Contains("POST /License/GetSignedLicensePackage (", Stored("OnlineLicenseService.log"));

            // No seat is handed out, so none is in use.
            Assert.Empty(ServerApp(x => x.GetLicensesUsed()));
        }

        [Fact]
        public void Pcs_of_the_application_log_without_a_sellezo_client_are_listed_in_the_system_info_and_deleted()
        {
            var vcs = VcsDatabase();
            Execute(vcs, "INSERT INTO AppLog VALUES ('H24PC01', 'VCS', '10.0.0.1', GETDATE()), ('h24pc09', 'VCS', '10.0.0.9', GETDATE()), ('H24PC09', 'TCS', '10.0.0.9', GETDATE())");
            ChannelFactoryBuilder.GetTcpFactory<IClientSvcToServerSvc>(ServiceAddresses.ServerSvcTcpUri).CreateChannel().Execute(x => x.SendClient(new ClientDto
            {
                MachineName = "H24PC01", OsName = "Microsoft Windows 11 Pro", OsVersion = "10.0.22631", LastRefresh = DateTime.Now,
                Hardware = new HardwareDto { CpuName = "Test CPU", TotalMemory = "8 GB" }, Network = new NetworkDto { IpAddress = "10.0.0.1" },
                TaskEventLog = new List<TaskEventRecordDto>(),
                Software = new List<SoftwareDtoWithInstallPath> { new SoftwareDtoWithInstallPath { Name = "SYRATO VCS", Version = "2.81.0.4", Publisher = "SYRATO EDV Ing. Büro GmbH" } }
            }));

            Assert.Equal(3, ServerApp(x => x.GetPcsAffectedBySyrato()).Count(p => p.Name.StartsWith("H24", StringComparison.OrdinalIgnoreCase)));
            Assert.Equal(new[] { "VCS", "TCS" }, ServerApp(x => x.GetPcsWithoutSellezo()).Where(p => p.Name.ToUpper() == "H24PC09").Select(p => p.Product));
            var info = ServerApp(x => x.GetSystemInfo());
            Assert.Contains("  SYRATO VCS                    2.81.0.4", info);
            Assert.Contains("4. Arbeitsplätze mit SYRATO-Software ohne installiertem SELLEZO-Client", info);
            Assert.Contains("h24pc09 10.0.0.9: ", info);

            // The system info goes to the Online License Service first, which refuses: the server logs it and stores nothing.
            ServerApp(x => x.SaveSystemInfoHistorical());
            Assert.Contains("POST /License/TransmitCustomerSystemConfiguration (", Stored("OnlineLicenseService.log"));
            Assert.Contains("[SYRATO.SELLEZO.ServerService_.ServerSvc.SaveSystemInfoHistorical] Forbidden", _server.Log);

            Assert.True(ServerApp(x => x.DeleteAppLogEntry("NIEMAND")));
            Assert.True(ServerApp(x => x.DeleteAppLogEntry("H24PC09")));
            Assert.DoesNotContain(ServerApp(x => x.GetPcsAffectedBySyrato()), p => p.Name.ToUpper() == "H24PC09");
            Assert.Contains(ServerApp(x => x.GetPcsAffectedBySyrato()), p => p.Name == "H24PC01");
        }

        [Fact]
        public void Acceptance_protocols_and_email_addresses_are_transmitted_to_the_online_license_service_which_refuses()
        {
            EnsureOsaRegistration();
            foreach (var description in new[] { "Abnahme Werkstatt", "Abnahme Kasse" })
                ServerApp(x => x.SaveAcceptanceProtocol(new AcceptanceProtocol { Id = Guid.NewGuid(), Description = description, Created = DateTime.Now }));
            int Sent() => Stored("OnlineLicenseService.log").Split('\n').Count(l => l.Contains("POST /License/TransmitAcceptanceProtocol ("));
            var before = Sent();

            // The first refusal ends the round and nothing is deleted, so the protocols are offered again the next time.
            ServerApp(x => x.TransmitSystemInformations());
            Assert.Equal(before + 1, Sent());
            ServerApp(x => x.TransmitSystemInformations());
            Assert.Equal(before + 2, Sent());
            Assert.Contains("POST /License/TransmitBasicSystemInformation (", Stored("OnlineLicenseService.log"));
            Assert.Contains("[SYRATO.SELLEZO.InformationTransmitter_.SystemInformationTransmitter.TransmitMissingAcceptanceProtocols] Fehler beim Senden der Abnahmeprotokolle.", _server.Log);

            ServerApp(x => x.TransmitEmailAddresses("info@example.org", "technik@example.org", "updates@example.org"));
            Assert.Contains("POST /License/TransmitCustomerEmailAddresses (", Stored("OnlineLicenseService.log"));
            Assert.Contains("[SYRATO.SELLEZO.ServerService_.ServerSvc.TransmitEmailAddresses] Forbidden", _server.Log);
        }

        [Fact]
        public void Offline_clients_are_announced_by_mail_to_the_updates_address()
        {
            EnsureOsaRegistration();
            ServerApp(x => x.SaveEmailAddresses("info@example.org", "technik@example.org", "h24-updates@example.org"));
            ServerApp(x => x.SendMailForOfflineClients(new[] { "H24PC21", "H24PC22" }));

            var mail = Directory.GetFiles(Path.Combine(_server.State, "mail"), "*.json").Select(f => JObject.Parse(File.ReadAllText(f)))
                .Single(m => ((string)m["Body"]).Contains(" - H24PC21"));
            Assert.Equal("h24-updates@example.org", (string)mail["To"][0]);
            Assert.Equal("Info zum aktuellen Update", (string)mail["Subject"]);
            Assert.Contains(" - H24PC22", (string)mail["Body"]);
        }

        [Fact]
        public void Single_workstation_mode_toggles_the_active_ip_and_ends_at_the_service_control_under_mono()
        {
            var config = Path.Combine(_server.State, "server", "SYRATO.config");
            ServerApp(x => x.ToggleSingleWorkstationMode());
            try
            {
                Assert.Equal(string.Empty, ServerApp(x => x.GetConfiguredActiveIp()));
                Assert.Contains("<add key=\"ActiveIp\" value=\"\" />", File.ReadAllText(config));
                // Next the client service is restarted through the service control manager, which Mono does not have.
                Assert.Contains("[SYRATO.SELLEZO.ServerService_.ServerSvc.ToggleSingleWorkstationMode] The method or operation is not implemented.", _server.Log);
            }
            finally
            {
                ServerApp(x => x.ToggleSingleWorkstationMode());
            }

            Assert.Equal("127.0.0.1", ServerApp(x => x.GetConfiguredActiveIp()));
            Assert.Equal("127.0.0.1", ServerApp(x => x.GetAppSettings())["ActiveIp"]);
        }
    }
}
