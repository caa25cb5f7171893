using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using AutoMapper;
using LazyCache;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Newtonsoft.Json.Linq;
using SYRATO.AuthenticationClientShared_.OperationContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_;
using SYRATO.SELLEZO.ServerApp_.Controllers;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.ServerApp_.Services;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using SYRATO.SELLEZO.ServiceDiscovery_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServerApp.Tests
{
    /// <summary>
    /// The ServerService's local endpoints as the web app reaches them (test doubles answering what each test sets).
    /// </summary>
    public sealed class Backend : IDisposable
    {
        public readonly FakeService<IServerAppToServerSvc> Svc = new FakeService<IServerAppToServerSvc>(ServiceAddresses.ServerSvcPipeBase);
        public readonly FakeService<IAuthentication> Auth = new FakeService<IAuthentication>(ServiceAddresses.AuthenticationServicePipeBase);
        public readonly ServerAppToServerSvcClient Client = new ServerAppToServerSvcClient();

        public void Dispose()
        {
            Svc.Dispose();
            Auth.Dispose();
        }
    }

    [ServiceContract]
    public interface IToolsTestSvc
    {
        [OperationContract]
        string Ping();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ToolsTestSvc : IToolsTestSvc
    {
        public string Ping() => "pong";
    }

    /// <summary>
    /// One test per screen job: the app's controller with the app's own client of the ServerService; the JSON is
    /// read as MVC serializes it for the page scripts.
    /// </summary>
    public class ControllerJobTests : IClassFixture<Backend>
    {
        private readonly Backend _backend;

        public ControllerJobTests(Backend backend)
        {
            _backend = backend;
        }

        private static JToken Json(ActionResult result) => JToken.Parse(new JavaScriptSerializer().Serialize(((JsonResult)result).Data));

        private static IMapper Mapper => new MapperConfiguration(cfg => cfg.AddProfile(new AutoMapperConfig())).CreateMapper();

        [Fact]
        public void Tools_page_shows_a_service_found_by_discovery()
        {
            // A host made as the services make theirs (SYRATO.SELLEZO.Communication's host factory, secure net.tcp endpoint, discovery).
            var host = BaseServiceHostFactory.CreateBaseServiceHost(new ToolsTestSvc(), new Uri("net.tcp://127.0.0.1:31374/ToolsTest"));
            try
            {
                host.AddSecureTcpEndpoint<IToolsTestSvc>(new Uri("net.tcp://127.0.0.1:31374/ToolsTest/tcp"));
                host.Open();

                var tree = Json(new SyratoController(_backend.Client, new Discovery()).GetReloadedServicesInfo(1));

                var endpoint = tree.Single(x => (string)x["text"] == "127.0.0.1")["nodes"].Single(x => (string)x["text"] == "net.tcp | 31374 | /ToolsTest/tcp ");
                Assert.Equal(new[] { "Contract: IToolsTestSvc", "Scope: " + ServiceAddresses.DiscoveryUri().Host }, endpoint["nodes"].Select(x => (string)x["text"]));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void Tools_ping_answers_for_a_reachable_host_and_null_for_an_unknown_one()
        {
            var tools = new SyratoController(_backend.Client, new Discovery());

            Assert.StartsWith("Ping an 127.0.0.1: Status = Success", (string)tools.Ping(" 127.0.0.1 ").Data);
            Assert.Null(tools.Ping("kein-rechner.invalid").Data);
        }

        [Fact]
        public void Dashboard_counts_come_under_the_names_the_page_reads()
        {
            _backend.Svc.On("GetOverview", _ => new OverviewDto { UpdatesCount = 2, ClientsCount = 3, RolesCount = 1, UsersCount = 4 });

            var json = Json(new HomeController(_backend.Client, null).GetOverviewUpdatesClientsRolesUsers());

            Assert.True((bool)json["Success"]);
            Assert.Equal(new[] { 2, 3, 1, 4 }, new[] { "UpdatesCount", "ClientsCount", "RolesCount", "UsersCount" }.Select(x => (int)json["Object"][x]));
        }

        [Fact]
        public void A_fault_of_the_service_and_an_unreachable_service_become_the_error_answer_the_pages_show()
        {
            _backend.Svc.On("GetOverview", _ => throw new FaultException("Datenbank nicht verfügbar"));

            var fault = Json(new HomeController(_backend.Client, null).GetOverviewUpdatesClientsRolesUsers());
            var unreachable = Json(SharedControllerMethods.TryExecute<JsonResult>(() => throw new EndpointNotFoundException("net.tcp")));

            Assert.False((bool)fault["Success"]);
            Assert.NotEmpty((string)fault["ErrorMessage"]);
            // Home/Index shows its "out of service" panel on exactly this text.
            Assert.Equal("SELLEZO Dienst nicht erreichbar", (string)unreachable["ErrorMessage"]);
        }

        [Fact]
        public void Network_overview_lists_clients_by_status_then_name()
        {
            _backend.Svc.On("GetClients", _ => new[]
            {
                new ClientDto { MachineName = "PC-B", Status = ClientStatus.Ready },
                new ClientDto { MachineName = "PC-C", Status = ClientStatus.Offline },
                new ClientDto { MachineName = "PC-A", Status = ClientStatus.Ready, Network = new NetworkDto { IpAddress = "127.0.0.5" } }
            });

            var json = Json(new ClientsController(_backend.Client, null, null).GetClients());

            Assert.Equal(new[] { "PC-A", "PC-B", "PC-C" }, json.Select(x => (string)x["MachineName"]));
            Assert.Equal("127.0.0.5", (string)json[0]["IpAddress"]);
            Assert.Equal("", (string)json[1]["IpAddress"]);
        }

        [Fact]
        public void Client_details_list_setups_and_task_events_under_the_names_the_tables_read()
        {
            var fileId = Guid.NewGuid();
            _backend.Svc.On("GetAvailableSetups", a => new[] { new FileInformationDto { Id = fileId, Alias = "Kasse", FileMajorPart = 3, FileMinorPart = 1 } });
            _backend.Svc.On("GetLog", a => new[]
            {
                new TaskEventRecordDto { MachineName = (string)a[0], TaskName = "Setup", TimeStamp = DateTime.Now,
                    Xml = "<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'><System><EventID>201</EventID></System><EventData Name='ActionSuccess'/></Event>" }
            });
            var controller = new ClientsController(_backend.Client, null, null);

            var setup = Json(controller.GetAvailableSetups("PC-A"))["Object"][0];
            var taskEvent = Json(controller.GetLog("PC-A"))["Object"][0];

            Assert.Equal(fileId, (Guid)setup["Id"]);
            Assert.Equal("Kasse", (string)setup["Alias"]);
            Assert.Equal("3.1.0.0", (string)setup["FileVersion"]);
            Assert.Equal("201", (string)taskEvent["TaskEventId"]);
            Assert.Equal("ActionSuccess", (string)taskEvent["EventName"]);
        }

        [Fact]
        public void Updates_report_the_servers_backup_state_as_the_pages_read_it()
        {
            _backend.Svc.On("CheckServerUpdateReadyStatus", _ => new[] { new DatabaseBackupCheckTextModel { DatabaseName = "VCS", Ready = false } });

            var json = Json(new FilesController(_backend.Client, Mapper, new CachingService()).GetServerUpdateReady());

            Assert.True((bool)json["Success"]);
            Assert.False((bool)json["ServerUpdateReady"][0]["Ready"]);
        }

        [Fact]
        public void File_details_save_the_edit_and_install_with_log_off_after_the_users_are_logged_off()
        {
            var fileId = Guid.NewGuid();
            var calls = new ConcurrentQueue<string>();
            _backend.Svc.On("UpdateFileInformation", a => { calls.Enqueue("Update " + ((FileInformationDto)a[0]).Id + " " + ((FileInformationDto)a[0]).Alias); return null; });
            _backend.Svc.On("LogOffUsers", a => { calls.Enqueue("LogOff " + a[0]); return new[] { new UserAccountWithConnectionState { UserAccount = "PC-A\\anna", ConnectionState = "Active" } }; });
            _backend.Svc.On("Install", a => { calls.Enqueue("Install " + a[0] + " " + a[1]); return null; });

            var saved = new FilesController(_backend.Client, Mapper, new CachingService()).Save(new FileInformationViewModel { Id = fileId, Alias = "Kasse 2.0", Parameters = "/quiet" });
            var json = Json(new ClientsController(_backend.Client, null, null).UpdateWithLogOff("PC-A", fileId.ToString()));

            Assert.Equal(200, saved.StatusCode);
            Assert.Equal(new[] { $"Update {fileId} Kasse 2.0", "LogOff PC-A", $"Install PC-A {fileId}" }, calls);
            Assert.Equal("PC-A\\anna", (string)json["logOffResult"][0]["userAccount"]);
        }

        [Fact]
        public void Protocol_export_writes_the_date_heading_once_for_all_workstations()
        {
            _backend.Svc.On("GetProtocolEntries", _ => new[] { "PC-A", "PC-B" }.Select(m => new ProtocolDto
            {
                MachineName = m, ProcessName = "Kasse", TimeStamp = DateTime.Now, Status = ClientStatus.Installed
            }).Concat(new[] { new ProtocolDto { MachineName = "PC-C", TimeStamp = DateTime.Now, Status = ClientStatus.InstallationFailed } }).ToArray());

            var text = ((ContentResult)new ProtocolController(_backend.Client, Mapper).Export()).Content;

            Assert.Equal(1, text.Split('\n').Count(l => l.StartsWith("Tätigkeiten am")));
            Assert.Contains("Arbeitsplatz \"PC-B\"", text);
            Assert.DoesNotContain("PC-C", text);
        }

        [Fact]
        public void Sql_maintenance_lists_excepted_databases_unchecked_and_refuses_to_switch_a_backed_up_one()
        {
            _backend.Svc.On("GetSqlMaintenanceSettings", _ => new SqlMaintenanceSettingsDto
            {
                DatabaseExceptions = new[] { new SqlDatabaseInformationDto { Hostname = "SRV", DatabaseName = "vcs" } }
            });
            _backend.Svc.On("GetAllConfiguredDatabases", _ => new[]
            {
                new SqlDatabaseInformationDto { Hostname = "SRV", DatabaseName = "VCS", RecoveryModel = 1 },
                new SqlDatabaseInformationDto { Hostname = "SRV", DatabaseName = "TCS", RecoveryModel = 3 }
            });
            var switched = new List<string>();
            _backend.Svc.On("SwitchRecoveryModelToSimple", a => { switched.Add(((SqlDatabaseInformationDto)a[0]).DatabaseName); return null; });
            var controller = new SqlMaintenanceController(_backend.Client);

            var rows = Json(controller.GetSqlMaintenanceDatabaseExceptions())["Object"];
            var refused = Json(controller.SwitchRecoveryModelToSimple(new SqlDatabaseInformationViewModel { DatabaseName = "TCS", Selectable = true, MakeBackup = true }));

            Assert.Equal(new[] { false, true }, rows.Select(x => (bool)x["MakeBackup"]));
            Assert.Equal(new[] { "Vollständig", "Einfach" }, rows.Select(x => (string)x["RecoveryModel"]));
            Assert.False((bool)refused["Success"]);
            Assert.Empty(switched);
        }

        [Fact]
        public void Sql_maintenance_log_gives_each_entrys_database_under_the_name_the_log_table_reads()
        {
            _backend.Svc.On("GetSqlMaintenanceLogEntries", _ => new[]
            {
                new LogEntrySqlMaintenance { Type = LogTypeSqlMaintenance.Info, Message = "Ende 'Full' backup", DatabaseName = "SRV VCS", Time = DateTime.Today },
                new LogEntrySqlMaintenance { Type = LogTypeSqlMaintenance.Error, Message = "DBCC fehlgeschlagen", DatabaseName = "SRV TCS", Time = DateTime.Today }
            });

            var rows = Json(new SqlMaintenanceController(_backend.Client).GetSqlMaintenanceLogEntries())["Object"];

            Assert.Equal(new[] { "Info SRV VCS", "Error SRV TCS" }, rows.Select(x => (string)x["Type"] + " " + (string)x["DatabaseName"]));
        }

        [Fact]
        public void User_tree_gives_named_fields_not_tuple_items()
        {
            var id = Guid.NewGuid();
            _backend.Svc.On("GetUsers", _ => new[] { new UserDto { Id = id, LastName = "Muster", PreName = "Eva", Salutation = "Frau" } });

            var node = Json(new UserController(_backend.Client, null, null, null).GetTreeViewUsers())["Object"][0];

            Assert.Equal("Muster, Eva", (string)node["Title"]);
            Assert.Equal(id.ToString(), (string)node["UserId"]);
            Assert.Equal("mdi mdi-human-female", (string)node["Icon"]);
        }

        [Fact]
        public void Languages_come_with_their_flag_ready_for_a_data_url()
        {
            _backend.Svc.On("GetLanguagesWithActiveFlag", _ => new[]
            {
                new LanguageWithActiveFlag { IsActive = true, Language = new Language { Name = "Deutsch", SvgIcon = "<svg fill='#000'/>" } }
            });

            var language = Json(new LanguageController(_backend.Client).GetLanguagesWithActiveFlag())["Object"][0]["Language"];

            Assert.Equal("%3Csvg%20fill%3D%27%23000%27%2F%3E", (string)language["SvgIcon"]);
        }

        [Fact]
        public void Contact_saves_the_three_addresses()
        {
            object[] saved = null;
            _backend.Svc.On("SaveEmailAddresses", a => { saved = a; return null; });
            _backend.Svc.On("TransmitEmailAddresses", a => null);

            var json = Json(new ContactController(_backend.Client).SaveEmail("a@example.test", "b@example.test", "c@example.test"));

            Assert.True((bool)json["Success"]);
            Assert.Equal(new object[] { "a@example.test", "b@example.test", "c@example.test" }, saved);
        }

        [Fact]
        public async Task Login_is_checked_by_the_authentication_service_and_only_for_administrators()
        {
            _backend.Svc.On("GetUsers", _ => new[]
            {
                new UserDto { Username = "admin", IsSellezoAdmin = true },
                new UserDto { Username = "kasse", IsSellezoAdmin = false }
            });
            _backend.Auth.On("VerifyPassword", a => (string)a[1] == "Geheim-1");
            var store = new CustomUserStore(_backend.Client);

            async Task<(SignInStatus, IOwinContext)> SignIn(string user, string password)
            {
                var owin = new OwinContext(new Dictionary<string, object>());
                var manager = new ApplicationSignInManager(new ApplicationUserManager(store), owin.Authentication);
                return (await manager.PasswordSignInAsync(user, password, false, false), owin);
            }

            var (ok, context) = await SignIn("admin", "Geheim-1");
            Assert.Equal(SignInStatus.Success, ok);
            Assert.Equal("admin", context.Authentication.AuthenticationResponseGrant.Identity.Name);
            Assert.Equal(SignInStatus.Failure, (await SignIn("admin", "falsch")).Item1);
            Assert.Equal(SignInStatus.Failure, (await SignIn("kasse", "Geheim-1")).Item1);
            Assert.Equal(SignInStatus.Failure, (await SignIn("ADMIN", "Geheim-1")).Item1);
        }

        [Fact]
        public void Acceptance_protocol_is_saved_with_its_successful_and_failed_tests_and_needs_a_description()
        {
            AcceptanceProtocol saved = null;
            _backend.Svc.On("GetOsaSellezoIds", _ => new OsaSellezoDto(Guid.NewGuid(), "S-1"))
                .On("SaveAcceptanceProtocol", a => { saved = (AcceptanceProtocol)a[0]; return null; });
            var controller = new AcceptanceProtocolController(_backend.Client);

            var refused = Json(controller.SaveAcceptanceProtocol(" ", new[] { "PC-A" }, null));
            var ok = Json(controller.SaveAcceptanceProtocol("Abnahme Filiale 3", new[] { "Verbindung zu PC-A" }, new[] { "Verbindung zu PC-B" }));

            Assert.False((bool)refused["Success"]);
            Assert.True((bool)ok["Success"]);
            Assert.Equal("Abnahme Filiale 3", saved.Description);
            Assert.Equal("S-1", saved.osaSellezoIds.SellezoId);
            Assert.Equal(new[] { "Verbindung zu PC-A" }, saved.SuccessfulAcceptanceProtocols.Select(x => x.TestDescription));
            Assert.Equal(new[] { "Verbindung zu PC-B" }, saved.FailedAcceptanceProtocols.Select(x => x.TestDescription));
        }

        [Fact]
        public void Sms_panel_asks_for_the_customer_and_reports_an_unreachable_gateway()
        {
            var controller = new SmsServiceController(new SYRATO.SELLEZO.ConfigReader_.ConfigReader(StaticConfig.Configuration));

            Assert.Contains("osaId", (string)Json(controller.GetLogs(""))["ErrorMessage"]);
            // No SMS gateway (stand-in) runs outside the real-server tests.
            Assert.Equal("Der SMS-Dienst ist nicht erreichbar.", (string)Json(controller.GetUsageStatistics(Guid.NewGuid().ToString()))["ErrorMessage"]);
        }

        [Fact]
        public void Network_categories_get_their_german_names()
        {
            var mapper = Mapper;

            Assert.Equal("Privates Netzwerk", mapper.Map<string>(NetworkCategory.Private));
            Assert.Equal("Öffentliches Netzwerk", mapper.Map<string>(NetworkCategory.Public));
        }
    }
}
