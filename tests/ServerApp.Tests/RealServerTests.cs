using System;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json.Linq;
using ServerService.Tests;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.PCSv2Clients.ApiClient;
using SYRATO.PCSv2Clients.ApiRestClient_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.ServerApp_;
using SYRATO.SELLEZO.ServerApp_.Controllers;
using SYRATO.SELLEZO.ServerApp_.EventBroker;
using SYRATO.SELLEZO.ServerApp_.Helper;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.ServerApp_.Services;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using SYRATO.SELLEZO.ServerComponents_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace ServerApp.Tests
{
    /// <summary>
    /// The web app's controllers with the app's own clients against the real ServerService (started by
    /// scripts/start-server.sh through the ServerService tests' fixture): the jobs whose answer comes from the
    /// server's own rules, refusals and notifications, which the test double cannot show.
    /// </summary>
    [Collection("Server")]
    public class RealServerTests
    {
        private readonly ServerAppToServerSvcClient _svc = new ServerAppToServerSvcClient();

        // The fixture is only needed for its running server.
        public RealServerTests(ServerFixture server)
        {
        }

        private static JToken Json(ActionResult result) => JToken.Parse(new JavaScriptSerializer().Serialize(((JsonResult)result).Data));

        private static string StoredConnectionString(string name) => ChannelFactoryBuilder
            .GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient).CreateChannel().Execute(x => x.GetConnectionByName(name)).ConnectionString;

        private static void Sql(string sql, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection("Data Source=127.0.0.1,1433;Initial Catalog=SELLEZO;User ID=sa;Password=x"))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Before_the_osa_registration_application_info_shows_the_sellezo_id_and_contact_addresses_wait_for_it()
        {
            Sql("DELETE FROM sellezo.OsaRegistrations");
            var contact = new ContactController(_svc);

            // An unregistered installation: the SELLEZO id and an empty OSA id.
            var ids = ((ApplicationInfoViewModel)((ViewResult)new ApplicationInfoController(_svc).Index()).Model).OsaSellezoDto;
            Assert.Equal((ServerFixture.SellezoId, Guid.Empty), (ids.SellezoId, ids.OsaId));

            // Without a registration the server has nothing to keep the addresses with.
            Assert.True((bool)Json(contact.SaveEmail("chef@muster.de", "technik@muster.de", "updates@muster.de"))["Success"]);
            Assert.Equal("", (string)Json(contact.GetEmail())["Object"]);

            Sql("INSERT INTO sellezo.OsaRegistrations (Osa, Name) VALUES (@osa, @name)",
                new SqlParameter("@osa", Guid.NewGuid()), new SqlParameter("@name", "Autohaus Muster"));
            Json(contact.SaveEmail("chef@muster.de", "technik@muster.de", "updates@muster.de"));

            Assert.Equal("chef@muster.de", (string)Json(contact.GetEmail())["Object"]);
            Assert.Equal("technik@muster.de", (string)Json(contact.GetTechEmail())["Object"]);
            Assert.Equal("updates@muster.de", (string)Json(contact.GetUpdatesEmail())["Object"]);
            Assert.IsType<ViewResult>(contact.Index(null));
        }

        [Fact]
        public void Sms_panel_reads_the_customers_registration_and_failed_messages_and_blacklists_him()
        {
            // The SMS gateway stand-in (started with the server) knows this customer from its data file.
            var sms = new SmsServiceController(new SYRATO.SELLEZO.ConfigReader_.ConfigReader(StaticConfig.Configuration));
            const string osaId = "3f6c2a10-5b7e-4c1d-9a2e-7d4b8e1f0a01";

            Assert.True((bool)Json(sms.GetRegistrationById(osaId))["Object"]["Active"]);
            Assert.Contains(Json(sms.GetLogs(osaId))["Object"], log => !(bool)log["Success"] && (string)log["Reason"] == "Empfänger nicht erreichbar");
            Assert.True((bool)Json(sms.AddToBlackList(osaId))["Success"]);
            Assert.False((bool)Json(sms.GetRegistrationById(osaId))["Object"]["Active"]);
        }

        [Fact]
        public void Licensing_page_shows_the_licence_services_refusal()
        {
            var refusal = Assert.ThrowsAny<FaultException>(() => new LicensingController(new LicenseServiceClient(), _svc, null).Index());

            Assert.Equal("Es steht kein Lizenzpaket zur Verfügung, oder das Lizenzpaket ist ungültig.", refusal.Message);
        }

        [Fact]
        public void A_user_name_given_twice_is_refused_and_the_administrator_logs_in_with_the_password()
        {
            var user = new UserDtoViewModel { Username = "berta", Password = "Geheim-2", PreName = "Berta", LastName = "Muster", Salutation = "Frau", UserLanguage = "de", IsSellezoAdmin = true };
            var users = new UserController(_svc, null, null, null);

            Assert.True((bool)Json(users.AddUser(user))["Success"]);
            var twice = Json(users.AddUser(user));
            Assert.False((bool)twice["Success"]);
            Assert.Contains("existiert bereits", (string)twice["ErrorMessage"]);

            // More logins than the service's sessions under Mono: each closes its channel.
            using (var manager = new ApplicationUserManager(new CustomUserStore(_svc)))
            {
                var admin = manager.FindByNameAsync("berta").Result;
                Assert.False(manager.CheckPasswordAsync(admin, "falsch").Result);
                for (var i = 0; i < 12; i++)
                    Assert.True(manager.CheckPasswordAsync(admin, "Geheim-2").Result);
            }
        }

        [Fact]
        public void Dashboard_and_connections_answer_again_and_again()
        {
            // Each request closes the channels of its controller; the service's sessions are not used up.
            for (var i = 0; i < 12; i++)
            {
                using (var home = new HomeController(_svc, new LicenseServiceClient()))
                    Assert.True((bool)Json(home.GetOverviewConnectionsAndBackups())["Success"]);
                using (var connections = new ConnectionsController(_svc))
                    Assert.NotNull(Json(connections.GetConnectionTypes()));
            }
        }

        [Fact]
        public void Status_and_task_events_of_a_client_service_reach_the_web_apps_event_broker()
        {
            ServerEventBroker.Start();
            var events = new BlockingCollection<string>();
            ServerEventBroker.ServerAppSvc.OnClientStatusChanged += (s, e) => events.Add(e.MachineName + " " + e.ClientStatus);
            ServerEventBroker.ServerAppSvc.OnTaskEventRecordWritten += (s, e) => events.Add(e.MachineName + " task");

            // A client service as the real one reports over SignalR.
            using (var connection = new HubConnection(ServiceAddresses.SignalRServerUri.ToString()) { TransportConnectTimeout = TimeSpan.FromMinutes(2) })
            {
                var toClient = connection.CreateHubProxy("ServerSvcToClientSvcHub");
                var toServer = connection.CreateHubProxy("ClientSvcToServerSvcHub");
                connection.Start().Wait(TimeSpan.FromSeconds(30));
                toClient.Invoke("RegisterClient", "WEBPC01").Wait();
                toServer.Invoke("SendClient", new ClientDto { MachineName = "WEBPC01", OsName = "Microsoft Windows 10 Pro", Network = new NetworkDto { IpAddress = "127.0.0.1" },
                    TaskEventLog = new System.Collections.Generic.List<TaskEventRecordDto>(), Software = new System.Collections.Generic.List<SoftwareDtoWithInstallPath>() }).Wait();
                toServer.Invoke("SendClientStatus", new ClientWithStatus { MachineName = "WEBPC01", ClientStatus = ClientStatus.Installing, Process = "setup.exe" }).Wait();
                toServer.Invoke("TaskEventRecordWritten", new TaskEventRecordDto { Id = Guid.NewGuid(), MachineName = "WEBPC01", TaskName = "SELLEZO Setup", TimeStamp = DateTime.Now, Xml = "<Event />" }).Wait();

                var seen = new[] { "WEBPC01 Installing", "WEBPC01 task" }.ToList();
                while (seen.Count > 0 && events.TryTake(out var e, TimeSpan.FromSeconds(20)))
                    seen.Remove(e);
                Assert.Empty(seen);
            }
        }

        [Fact]
        public void Update_assistant_finds_an_installation_at_or_above_the_cash_terminal_reset_threshold_of_pcsv2()
        {
            // The thresholds come from the PCSv2 API stand-in (VCS 2.81.0.0); each client reports its VCS as a client service does.
            var pcs = new PCSv2Client(new ApiRestClient(new ConfigAccess(StaticConfig.Configuration)));
            var assistant = new UpdateAssistentController(_svc, pcs, null, new ProductInfoManager(pcs, new LicenseServiceClient()));
            var answers = new System.Collections.Generic.List<object>();
            using (var connection = new HubConnection(ServiceAddresses.SignalRServerUri.ToString()) { TransportConnectTimeout = TimeSpan.FromMinutes(2) })
            {
                var toServer = connection.CreateHubProxy("ClientSvcToServerSvcHub");
                var toClient = connection.CreateHubProxy("ServerSvcToClientSvcHub");
                connection.Start().Wait(TimeSpan.FromSeconds(30));
                // KASSE03's VCS reports a version that is a single number.
                foreach (var (machine, version) in new[] { ("KASSE01", "2.80.0.1"), ("KASSE02", "2.81.0.0"), ("KASSE03", "5") })
                {
                    toClient.Invoke("RegisterClient", machine).Wait();
                    toServer.Invoke("SendClient", new ClientDto { MachineName = machine, OsName = "Microsoft Windows 10 Pro", Network = new NetworkDto { IpAddress = "127.0.0.1" },
                        TaskEventLog = new System.Collections.Generic.List<TaskEventRecordDto>(),
                        Software = new System.Collections.Generic.List<SoftwareDtoWithInstallPath> { new SoftwareDtoWithInstallPath { Name = "VCS", Publisher = "SYRATO EDV Ing. Büro GmbH", Version = version } } }).Wait();
                    // The hub hands the client on to the server's own connection; it is known once the server lists it.
                    Assert.True(SpinWait.SpinUntil(() => _svc.GetClients().Any(c => c.MachineName == machine), TimeSpan.FromSeconds(30)));
                    answers.Add(((JsonResult)assistant.OneInstallationWithThresholdVersionOrHigherExists()).Data);
                }
            }

            Assert.Equal(new object[] { false, true, true }, answers);

            // Without log-in the clients go only to the assistant's link, which carries the token of the installation.
            var visitor = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null)) { User = new GenericPrincipal(new GenericIdentity(""), new string[0]) };
            assistant.ControllerContext = new ControllerContext(new HttpContextWrapper(visitor), new RouteData(), assistant);
            Assert.False((bool)Json(assistant.GetClientsWithSoftware(null))["Success"]);
            var token = Md5Converter.CreateMd5(_svc.GetOsaSellezoIds().OsaId.ToString()).Substring(0, 6);
            var clients = Json(assistant.GetClientsWithSoftware(token));
            Assert.Equal(new[] { "2.80.0.1", "2.81.0.0", "" }, new[] { "KASSE01", "KASSE02", "KASSE03" }.Select(m =>
                string.Join(",", clients.Single(c => (string)c["MachineName"] == m)["SoftwareDtos"].Select(x => (string)x["Version"]))));
        }

        [Fact]
        public void Saved_connections_come_back_in_the_tree_under_the_names_the_edit_form_reads()
        {
            using (var connections = new ConnectionsController(_svc))
            {
                Assert.True((bool)Json(connections.Save(new ConnectionInfoViewModel { Name = "Werkstatt-DB", ApplicationId = 196000, ConnectionType = Kind.Database,
                    Server = "127.0.0.1,1433", Database = "SELLEZO", Username = "sa", Password = "x" }))["Success"]);
                Assert.True((bool)Json(connections.Save(new ConnectionInfoViewModel { Name = "Kassen-Dienst", ApplicationId = 195000, ConnectionType = Kind.Service,
                    ServiceAddress = "net.tcp://127.0.0.1:31339/Kasse" }))["Success"]);
                try
                {
                    var tree = Json(connections.GetConnectionsForTree());
                    Assert.True((bool)tree["Success"]);
                    // bootstrap-treeview shows "text" and opens "nodes"; the edit form reads the node's own fields.
                    var nodes = tree["Object"].SelectMany(group => group["nodes"]).ToList();
                    var database = nodes.Single(n => (string)n["Name"] == "Werkstatt-DB");
                    Assert.StartsWith("Werkstatt-DB", (string)database["text"]);
                    Assert.Equal(new object[] { "127.0.0.1,1433", "SELLEZO", "sa", false, 1 },
                        new object[] { (string)database["Server"], (string)database["Database"], (string)database["Username"], (bool)database["IsWinAuth"], (int)database["ConnectionType"]["Kind"] });
                    Assert.Equal("net.tcp://127.0.0.1:31339/Kasse", (string)nodes.Single(n => (string)n["Name"] == "Kassen-Dienst")["ServiceAddress"]);

                    // The page gets no stored password; saved again without one, the connection keeps it.
                    Assert.Equal("", (string)database["Password"]);
                    Assert.True((bool)Json(connections.Save(new ConnectionInfoViewModel { Name = "Werkstatt-DB", ApplicationId = 196000, ConnectionType = Kind.Database,
                        Server = "127.0.0.1,1433", Database = "SELLEZO", Username = "sa" }))["Success"]);
                    Assert.Equal("x", new SqlConnectionStringBuilder(StoredConnectionString("Werkstatt-DB")).Password);
                    // So does the VCS description lookup the page makes before saving (the SELLEZO database has an empty one).
                    Assert.True((bool)Json(new LicensingController(new LicenseServiceClient(), _svc, null).GetVcsCompanyDescription(new ConnectionInfoViewModel
                        { Name = "Werkstatt-DB", ApplicationId = 196000, Server = "127.0.0.1,1433", Database = "SELLEZO", Username = "sa" }))["Success"]);
                    // Windows authentication: the page sends neither user nor password (the answer is Mono's missing Kerberos).
                    connections.Save(new ConnectionInfoViewModel { Name = "Werkstatt-Win", ApplicationId = 196000, ConnectionType = Kind.Database,
                        Server = "127.0.0.1,1433", Database = "SELLEZO", IsWinAuth = true });
                    Assert.True(new SqlConnectionStringBuilder(StoredConnectionString("Werkstatt-Win")).IntegratedSecurity);
                }
                finally
                {
                    connections.DeleteConnection("Werkstatt-DB");
                    connections.DeleteConnection("Werkstatt-Win");
                    connections.DeleteConnection("Kassen-Dienst");
                }
            }
        }
    }
}
