using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;
using static ServerService.Tests.ServerFixture;

namespace ServerService.Tests
{
    /// <summary>
    /// The database jobs of the running ServerService through the web app's pipe: SQL maintenance, the database tools,
    /// VCS/JPS/TCS users, the VCS company description and employees. The VCS database is made on the SQL Server
    /// stand-in with the tables and columns the server's SQL reads; the connections are stored in the server's
    /// connection-info service as an administrator does.
    /// </summary>
    [Collection("Server")]
    public class DatabaseJobTests
    {
        private const string Server = "Data Source=127.0.0.1,1433;User ID=sa;Password=Sellezo-Test-1;Connect Timeout=15;";
        private const string Vcs = Server + "Initial Catalog=H21Vcs";
        private const string NoVcs = Server + "Initial Catalog=H21Lager";
        // A branch's VCS database, not the default connection (whose OSA id the server's EvsaNex reads).
        private const string Branch = Server + "Initial Catalog=H21Filiale";
        private static readonly Lazy<bool> Databases = new Lazy<bool>(CreateDatabases);
        private readonly ServerFixture _server;

        public DatabaseJobTests(ServerFixture server)
        {
            _server = server;
            _ = Databases.Value;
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

        private static object Scalar(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// A VCS database (main company with contact -10, staff, cash terminals, JPS resources) as default connection
        /// of VCS (9000), a second database of the same type that is no VCS database, and a branch's VCS database.
        /// </summary>
        private static bool CreateDatabases()
        {
            foreach (var name in new[] { "H21Vcs", "H21Lager", "H21Filiale" })
            {
                Execute(Server + "Initial Catalog=master", $"IF DB_ID('{name}') IS NOT NULL DROP DATABASE [{name}]");
                Execute(Server + "Initial Catalog=master", $"CREATE DATABASE [{name}]");
                Execute(Server + "Initial Catalog=master", $"ALTER DATABASE [{name}] SET RECOVERY SIMPLE");
            }
            const string audit = ", CreateDate datetime, CreateBy nvarchar(50), ChangeDate datetime, ChangeBy nvarchar(50), RecordID int";
            foreach (var vcs in new[] { Vcs, Branch })
                Execute(vcs, @"
CREATE TABLE ApplicationParameters (ApPaApplicationID int, ApPaParameterID int, ApPaTextValue nvarchar(255), ApPaNumericValue float, ApPaDateValue datetime" + audit + @");
CREATE TABLE SystemCounter (SyCoTableFieldName nvarchar(75) NOT NULL, SyCoCondition int NOT NULL, SyCoNCondition nvarchar(255) NOT NULL, SyCoFieldValue int NULL);
CREATE TABLE Company (CompCompId int, CompAddrID int, CompDescription1 nvarchar(100), CompPostageAdress nvarchar(255));
CREATE TABLE Adress (AdreAddrId int, AdreStrasse nvarchar(100), AdrePlz nvarchar(20), AdreOrt nvarchar(100), AdreSearchField nvarchar(100));
CREATE TABLE Ansprechpartner (AnspAddrId int, AnspContactID int, AnspDied int, AnspName nvarchar(100));
CREATE TABLE CashTerminals (CaTeTerminalID int, CaTeCompanyID int, CaTeDisabled int);
CREATE TABLE CashDocuments (CaDoTerminalID int, CaDoResetID int, CaDoDocType int);
CREATE TABLE Staff (StafCompId int NOT NULL, StafStaffID int NOT NULL, StafAddrId int, StafContactId int, StafShortName nvarchar(50), StafStaffNr nvarchar(50),
  StafSignature nvarchar(50), StafPhone nvarchar(50), StafActive bit NOT NULL, Stafemail nvarchar(50), StafStaffFunction int NOT NULL, StafStaffArea int, StafSection int,
  StafCalRightsRead nvarchar(50), StafCalRightsWrite nvarchar(50), StafNoResponsibleForJob bit NOT NULL DEFAULT 0, StafTCSEmployeeGUI uniqueidentifier" + audit + @");
CREATE TABLE StaffFreifelder (StFrStaffID int NOT NULL, StFrCompId int NOT NULL" + audit + @");
CREATE TABLE Staff2StaffGroups (StStGroupID int NOT NULL, StStStaffID int NOT NULL, StStPresence int NOT NULL, StStActive bit NOT NULL" + audit + @");
CREATE TABLE WPTRessources (WResCompanyID int, WResRessourceID int, WResDescription nvarchar(100), WResDisabled int, WResRessorceGroup int);
CREATE TABLE WPTRessGroups (WRGrCompanyID int, WRGrGroupID int, WRGrType int);
INSERT INTO Company VALUES (1, 10, 'Max Mustermann GmbH', 'Max Mustermann GmbH * Hauptstr. 1 * 1010 Wien'), (2, 20, 'Filiale Nord', '');
INSERT INTO Adress VALUES (10, 'Hauptstr. 1', '1010', 'Wien', 'Mustermann'), (20, 'Nordweg 2', '1210', 'Wien', 'Nord');
INSERT INTO Ansprechpartner VALUES (10, -10, 0, 'Max Mustermann'), (20, 5, 0, 'Filialleiter');
INSERT INTO CashTerminals VALUES (1, 1, 0), (2, 1, 1);
INSERT INTO CashDocuments VALUES (1, 0, 10), (1, 7, 10), (2, 0, 10);
INSERT INTO Staff (StafCompId, StafStaffID, StafShortName, StafStaffNr, StafSignature, StafActive, StafStaffFunction, StafStaffArea, StafCalRightsRead, RecordID) VALUES
  (1, 11, 'MM', '11', ' ', 1, 3, 4, 'R', 1), (1, 12, 'Eva', '12', 'EV', 1, 3, 4, 'R', 2), (1, 13, 'Alt', '13', 'AL', 0, 3, 4, 'R', 3), (2, 21, 'Nord', '21', 'NO', 1, 3, 4, 'R', 4);
INSERT INTO Staff2StaffGroups (StStGroupID, StStStaffID, StStPresence, StStActive, RecordID) VALUES (100, 12, 1, 1, 1), (101, 12, 2, 0, 2);
INSERT INTO WPTRessources VALUES (1, 3, 'Werkstatt Max', 0, 1), (1, 4, 'Hebebühne', 0, 2), (1, 5, 'Alt', 1, 1);
INSERT INTO WPTRessGroups VALUES (1, 1, -225), (1, 2, -925);");
            Execute(NoVcs, "CREATE TABLE Lager (Id int, Bezeichnung nvarchar(50)); INSERT INTO Lager VALUES (1, 'Regal A'), (2, 'Regal B');");

            var admin = ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient);
            admin.CreateChannel().Execute(x => x.AddOrUpdateConnection(new ConnectionBase("H21 VCS", 9000, Vcs)));
            admin.CreateChannel().Execute(x => x.AddOrUpdateConnection(new ConnectionBase("H21 Lager", 9000, NoVcs)));
            admin.CreateChannel().Execute(x => x.SetAsDefaultConnection("H21 VCS"));
            return true;
        }

        private static JobRecurrencePatternDto EveryDay(JobRecurrencePatternDto pattern)
        {
            pattern.Monday = pattern.Tuesday = pattern.Wednesday = pattern.Thursday = pattern.Friday = pattern.Saturday = pattern.Sunday = true;
            return pattern;
        }

        // The maintenance reports database names as configured (upper case) or as the server lists them.
        private static bool Is(string name, string database) => string.Equals(name, database, StringComparison.OrdinalIgnoreCase);

        private static SqlDatabaseInformationDto Configured(string database) =>
            ServerApp(x => x.GetAllConfiguredDatabases()).Single(d => Is(d.DatabaseName, database));

        private static SqlMaintenanceInformation Information(string database) =>
            ServerApp(x => x.GetSqlMaintenanceInformations()).SingleOrDefault(i => Is(i.DatabaseName, database));

        [Fact]
        public void Sql_maintenance_is_configured_backs_up_at_once_and_on_its_schedule()
        {
            var settings = ServerApp(x => x.GetDefaultSqlMaintenanceSettings());
            Assert.False(settings.BackupEnabled);
            Assert.Equal(3, Configured("H21Vcs").RecoveryModel);
            foreach (var name in new[] { "H21Lager", "SELLEZO", "master", "msdb" })
                Configured(name);

            // Backups on (no database excepted), the log backup every minute: the saved settings restart the worker,
            // which switches the databases to the full recovery model and backs them up at once.
            settings.BackupEnabled = true;
            EveryDay(settings.FullBackupPattern);
            EveryDay(settings.DifferentialBackupPattern);
            var log = EveryDay(settings.BackupLogPattern);
            (log.StartFromPointInTime, log.StopAtPointInTime, log.PeriodInMinutes) = (TimeSpan.Zero, new TimeSpan(23, 59, 0), 1);
            try
            {
                ServerApp(x => x.SaveSqlMaintenanceSettings(settings));
                Assert.True(ServerApp(x => x.GetSqlMaintenanceSettings()).BackupEnabled);
                Assert.Equal(1, Configured("H21Vcs").RecoveryModel);
                Assert.Equal(DateTime.Today, Information("H21Vcs").LastBackupFull?.Date);
                var entries = ServerApp(x => x.GetSqlMaintenanceLogEntries()).Where(e => e.DatabaseName.EndsWith(" H21Vcs", StringComparison.OrdinalIgnoreCase)).Select(e => e.Message).ToList();
                Assert.Contains("Start database integrity check", entries);
                Assert.Contains("Ende 'Full' backup", entries);

                // Integrity check and backup are recent: the VCS database (default connection 9000) is ready for an update.
                // The report carries the OSA id, so the installation is registered (as the OSA registration job does).
                if (ServerApp(x => x.GetOsaRegistration()).Osa == Guid.Empty)
                    ServerApp(x => x.SaveOsaRegistration(new OsaRegistration { Osa = Guid.NewGuid(), Name = "Autohaus Test", Street = "Hauptstr. 1", Postal = "8010", City = "Graz" }));
                var ready = ServerApp(x => x.CheckServerUpdateReadyStatus()).Single(r => Is(r.DatabaseName, "H21Vcs"));
                Assert.True(ready.Ready, ready.DbccText + " " + ready.BackupStatusText);

                // The warehouse database is left to its own backup (once, even when asked twice); the restart without
                // preparing takes it out of the scheduled jobs. The log backup (Quartz) runs within the next minute.
                ServerApp(x => x.AddDatabaseToSqlMaintenanceExceptions(NoVcs));
                ServerApp(x => x.AddDatabaseToSqlMaintenanceExceptions(NoVcs));
                Assert.True(Is("H21Lager", ServerApp(x => x.GetSqlMaintenanceSettings()).DatabaseExceptions.Single().DatabaseName));
                ServerApp(x => x.RestartSqlMaintenanceWorkerWithoutPrepare());
                Assert.Null(Information("H21Lager"));
                var until = DateTime.Now.AddSeconds(100);
                while (Information("H21Vcs").LastBackupLog == null && DateTime.Now < until)
                    Thread.Sleep(2000);
                Assert.Equal(DateTime.Today, Information("H21Vcs").LastBackupLog?.Date);

                // Someone switched the database back to simple: the restart with preparing switches it to full again.
                Execute(Server + "Initial Catalog=master", "ALTER DATABASE [H21Vcs] SET RECOVERY SIMPLE");
                ServerApp(x => x.RestartSqlMaintenanceWorker());
                Assert.Equal(1, Configured("H21Vcs").RecoveryModel);
            }
            finally
            {
                settings = ServerApp(x => x.GetSqlMaintenanceSettings());
                settings.BackupEnabled = false;
                ServerApp(x => x.SaveSqlMaintenanceSettings(settings));
            }
        }

        [Fact]
        public void Recovery_model_is_switched_only_for_a_database_in_full_recovery()
        {
            ServerApp(x => x.AddDatabaseToSqlMaintenanceExceptions(NoVcs));
            var database = Configured("H21Lager");
            Execute(Server + "Initial Catalog=master", "ALTER DATABASE [H21Lager] SET RECOVERY SIMPLE");
            Assert.Contains("steht nicht auf 'Vollständig'", Assert.ThrowsAny<FaultException>(() => ServerApp(x => x.SwitchRecoveryModelToSimple(database))).Message);
            // A host that has no configured connection.
            Assert.ThrowsAny<FaultException>(() => ServerApp(x => x.SwitchRecoveryModelToSimple(new SqlDatabaseInformationDto { Hostname = "SQLALT", DatabaseName = "H21Lager" })));

            Execute(Server + "Initial Catalog=master", "ALTER DATABASE [H21Lager] SET RECOVERY FULL");
            ServerApp(x => x.SwitchRecoveryModelToSimple(database));
            Assert.Equal(3, Configured("H21Lager").RecoveryModel);
        }

        [Fact]
        public void Database_tools_check_back_up_and_measure_a_vcs_database()
        {
            Assert.True(ServerApp(x => x.IsVcsDatabase(Vcs)));
            Assert.False(ServerApp(x => x.IsVcsDatabase(NoVcs)));
            // One open document on an enabled terminal of the main company.
            Assert.True(ServerApp(x => x.IsCashTerminalResetNeeded(Vcs)));
            Assert.Equal("OK", ServerApp(x => x.CheckDatabase(Vcs)));

            Assert.Equal("OK", ServerApp(x => x.BackupDatabase(Vcs)));
            var last = ServerApp(x => x.GetLastBackupDate(Vcs));
            Assert.InRange(last.Value, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));
            Assert.EndsWith(" MB", ServerApp(x => x.GetDatabaseSize(Vcs)));
        }

        [Fact]
        public void Database_tools_answer_a_misspelt_database_with_their_own_refusal()
        {
            // A database name with a typo: last backup and size give nothing, the cash-terminal check (its SQL error
            // caught) no reset, the backup fails with the server's error.
            const string missing = Server + "Initial Catalog=H21Fehlt";
            Assert.Null(ServerApp(x => x.GetLastBackupDate(missing)));
            Assert.Equal(string.Empty, ServerApp(x => x.GetDatabaseSize(missing)));
            Assert.False(ServerApp(x => x.IsCashTerminalResetNeeded(missing)));
            Assert.ThrowsAny<FaultException>(() => ServerApp(x => x.BackupDatabase(missing)));
            // A database without cash tables is no VCS database: the reset check reports no reset either.
            Assert.False(ServerApp(x => x.IsCashTerminalResetNeeded(NoVcs)));
        }

        [Fact]
        public void Vcs_and_jps_users_come_from_the_default_vcs_database_and_a_company_description_is_updated()
        {
            // Active staff of the main company; an empty signature falls back to the short name.
            var users = ServerApp(x => x.GetVcsUsers()).OrderBy(u => u.Id).ToList();
            Assert.Equal(new[] { "MM", "EV" }, users.Where(u => u.Id < 20).Select(u => u.Name));
            Assert.All(users, u => Assert.Equal("Max Mustermann GmbH", u.Company));
            Assert.DoesNotContain(users, u => u.Id == 13 || u.Id == 21);

            var jps = ServerApp(x => x.GetJpsUsers()).Select(u => u.Name).OrderBy(n => n);
            Assert.Equal(new[] { "Hebebühne", "Werkstatt Max" }, jps);

            var description = ServerApp(x => x.GetVcsCompanyDescription(Branch));
            Assert.Equal(("Max Mustermann GmbH", "Hauptstr. 1", "1010", "Wien"), (description.CompanyDescription, description.Street, description.PostalCode, description.City));
            var osa = Guid.NewGuid();
            ServerApp(x => x.UpdateVcsCompanyDescription(Branch, new VcsCompanyDescription { CompanyDescription = "Autohaus Berger", Street = "Ring 2", PostalCode = "8010", City = "Graz", OsaId = osa }));
            description = ServerApp(x => x.GetVcsCompanyDescription(Branch));
            Assert.Equal(("Autohaus Berger", "Ring 2", "8010", "Graz", osa), (description.CompanyDescription, description.Street, description.PostalCode, description.City, description.OsaId));
            // The default (Mustermann) names of the main company are replaced as well.
            Assert.Equal("Autohaus Berger * Ring 2 * 8010 Graz", Scalar(Branch, "SELECT CompPostageAdress FROM Company WHERE CompCompId = 1"));

            // Not a VCS database: the description is empty; without a connection the update is refused (and logged).
            Assert.Equal(string.Empty, ServerApp(x => x.GetVcsCompanyDescription(NoVcs)).CompanyDescription);
            ServerApp(x => x.UpdateVcsCompanyDescription(string.Empty, new VcsCompanyDescription { CompanyDescription = "Falsch" }));
            Assert.Contains("Verbindung zur VCS Datenbank konnte nicht hergestellt werden.", _server.Log);
        }

        [Fact]
        public void Tcs_version_is_the_highest_tcs_service_reported_by_the_clients()
        {
            ClientDto Client(string name, string tcsVersion) => new ClientDto
            {
                MachineName = name, OsName = "Microsoft Windows 10 Pro", LastRefresh = DateTime.Now, TaskEventLog = new List<TaskEventRecordDto>(),
                Hardware = new HardwareDto { CpuName = "CPU" }, Network = new NetworkDto { IpAddress = "127.0.0.1" },
                Software = new List<SoftwareDtoWithInstallPath>
                {
                    new SoftwareDtoWithInstallPath { Name = "TCS Service", Version = tcsVersion, Publisher = "SYRATO EDV Ing. Büro GmbH" },
                    new SoftwareDtoWithInstallPath { Name = "TCS Client", Version = "9.0.0.0", Publisher = "SYRATO EDV Ing. Büro GmbH" }
                }
            };
            var clients = ChannelFactoryBuilder.GetTcpFactory<IClientSvcToServerSvc>(ServiceAddresses.ServerSvcTcpUri);
            clients.CreateChannel().Execute(x => x.SendClient(Client("H21TCS1", "3.9.2.0")));
            clients.CreateChannel().Execute(x => x.SendClient(Client("H21TCS2", "3.10.1.0")));

            // By version, not by text ("3.9" < "3.10").
            Assert.Equal(new Version(3, 10, 1, 0), ServerApp(x => x.GetTcsVersion()));
        }

        [Fact]
        public void Employees_are_cloned_from_a_vcs_employee_and_deactivated()
        {
            var tcs = Guid.NewGuid();
            var id = ServerApp(x => x.SaveEmployee(new UserWizardParams
            {
                SourceEmployeeId = 12, DisplayName = "Neuer Berater", Email = "berater@example.org", Phone = "0316 123", UserName = "h21admin", LinkToTcsEmployee = tcs
            }));
            // The next staff number; the clone belongs to the source's company and its groups.
            Assert.Equal(22, id);
            Assert.Equal(1, Scalar(Vcs, $"SELECT StafCompId FROM Staff WHERE StafStaffID = {id} AND StafActive = 1 AND StafTCSEmployeeGUI = '{tcs}' AND CreateBy = 'h21admin'"));
            Assert.Equal(2, Scalar(Vcs, $"SELECT COUNT(*) FROM Staff2StaffGroups WHERE StStStaffID = {id}"));
            Assert.Contains(ServerApp(x => x.GetVcsUsers()), u => u.Id == id && u.Name == "Neuer Berater" && u.TcsEmployeeId == tcs);

            ServerApp(x => x.DeactivateEmployee(id));
            Assert.DoesNotContain(ServerApp(x => x.GetVcsUsers()), u => u.Id == id);

            // An employee that doesn't exist can't be cloned: no id, the reason in the log.
            Assert.Equal(0, ServerApp(x => x.SaveEmployee(new UserWizardParams { SourceEmployeeId = 77, DisplayName = "X" })));
            Assert.Contains("Konnte SourceEmployee [77] nicht in der Datenbank finden.", _server.Log);
        }
    }
}
