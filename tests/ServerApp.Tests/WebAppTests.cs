using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace ServerApp.Tests
{
    /// <summary>The web app as scripts/start-webapp.sh runs it: mono-fastcgi-server4 behind nginx.</summary>
    public sealed class RunningWebApp : IDisposable
    {
        public const string Root = "http://127.0.0.1:31390";
        private readonly Process _process;

        public RunningWebApp()
        {
            var repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            var start = new ProcessStartInfo("setsid", "bash scripts/start-webapp.sh") { WorkingDirectory = repo, UseShellExecute = false };
            start.EnvironmentVariables["WEBAPP_PORT"] = "31390";
            start.EnvironmentVariables["WEBAPP_FASTCGI_PORT"] = "31391";
            start.EnvironmentVariables["WEBAPP_STATE"] = Path.Combine(Path.GetTempPath(), "sellezo-webapp-test-" + Guid.NewGuid().ToString("N"));
            _process = Process.Start(start);
            for (var i = 0; i < 120 && !Answers(); i++)
                Thread.Sleep(500);
        }

        private static bool Answers()
        {
            try
            {
                using (new TcpClient("127.0.0.1", 31390))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public HttpClient Client() => new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(Root), Timeout = TimeSpan.FromMinutes(2) };

        public void Dispose()
        {
            // setsid made the script a process group of its own: end it with nginx and the FastCGI server.
            Process.Start("kill", "-s TERM -- -" + _process.Id)?.WaitForExit();
            _process.WaitForExit(10000);
        }
    }

    public class WebAppTests : IClassFixture<RunningWebApp>, IClassFixture<Backend>
    {
        private readonly RunningWebApp _app;
        private readonly Backend _backend;

        public WebAppTests(RunningWebApp app, Backend backend)
        {
            _app = app;
            _backend = backend;
        }

        private static string Token(string html) => Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        [Fact]
        public void An_administrator_logs_in_opens_every_screen_and_logs_out()
        {
            var fileId = Guid.NewGuid();
            _backend.Svc.On("GetUsers", _ => new[] { new UserDto { Username = "admin", IsSellezoAdmin = true } })
                .On("GetOsaSellezoIds", _ => new OsaSellezoDto(Guid.NewGuid(), "S-1"))
                .On("GetAppSettings", _ => new System.Collections.Generic.Dictionary<string, string> { ["Version"] = "1" })
                .On("GetLanguagesWithActiveFlag", _ => new LanguageWithActiveFlag[0])
                .On("GetProtocolEntries", _ => new ProtocolDto[0])
                .On("GetLicenseProductGroups", _ => new LicenseProductGroup[0])
                .On("GetTcsVersion", _ => null)
                .On("GetFiles", _ => new[] { new FileInformationDto { Id = fileId, Alias = "Kasse", SyratoProducts = new string[0] } });
            _backend.Auth.On("VerifyPassword", a => (string)a[1] == "Geheim-1");
            using (var licenses = new FakeService<ILicenseService>(ServiceAddresses.LicenseServicePipeBase).On("GetLicenseInfos", _ => new ProductLicenseInfoDto[0]))
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(RunningWebApp.Root) })
            {
                string LogIn(string password)
                {
                    var form = client.GetStringAsync("/Account/Login").Result;
                    var answer = client.PostAsync("/Account/Login", new FormUrlEncodedContent(new[]
                    {
                        new System.Collections.Generic.KeyValuePair<string, string>("__RequestVerificationToken", Token(form)),
                        new System.Collections.Generic.KeyValuePair<string, string>("UserName", "admin"),
                        new System.Collections.Generic.KeyValuePair<string, string>("Password", password)
                    })).Result;
                    return answer.StatusCode == HttpStatusCode.Redirect ? answer.Headers.Location.OriginalString : answer.Content.ReadAsStringAsync().Result;
                }

                Assert.Contains("Benutzername oder Kennwort ist falsch.", LogIn("falsch"));
                Assert.Equal("/", LogIn("Geheim-1"));
                foreach (var page in new[] { "/", "/Clients", "/Clients/Updates", "/Clients/Details/PC-A", "/Files", "/Files/Details/" + fileId,
                             "/Protocol", "/Connections", "/SqlMaintenance", "/User", "/User/UserWizard", "/User/VcsUserImport", "/Permission/Roles",
                             "/Licensing", "/Language", "/Contact", "/ApplicationInfo", "/Syrato/Tools", "/Syrato/AppLog", "/UpdateAssistent?token=x", "/Home/Register" })
                {
                    var response = client.GetAsync(page).Result;
                    Assert.True(response.StatusCode == HttpStatusCode.OK, page + ": " + response.StatusCode + " " + response.Content.ReadAsStringAsync().Result);
                }

                var home = client.GetStringAsync("/").Result;
                var logout = client.PostAsync("/Account/LogOff", new FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string, string>("__RequestVerificationToken", Token(home))
                })).Result;
                Assert.Equal(HttpStatusCode.Redirect, logout.StatusCode);
                Assert.Equal(HttpStatusCode.Redirect, client.GetAsync("/Clients").Result.StatusCode);
            }
        }

        [Fact]
        public void Anonymous_pages_lead_to_the_login_page_which_loads_its_scripts_and_styles()
        {
            using (var client = _app.Client())
            {
                var home = client.GetAsync("/").Result;
                var login = client.GetAsync(home.Headers.Location).Result;
                var html = login.Content.ReadAsStringAsync().Result;
                var assets = Regex.Matches(html, "(?:src|href)=\"(/(?:Scripts|Content)/[^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

                Assert.Equal(HttpStatusCode.Redirect, home.StatusCode);
                Assert.Equal("/Account/Login?ReturnUrl=%2F", home.Headers.Location.OriginalString);
                Assert.Equal(HttpStatusCode.OK, login.StatusCode);
                Assert.Contains("name=\"__RequestVerificationToken\"", html);
                Assert.True(assets.IndexOf("/Scripts/jquery-2.2.4.js") < assets.IndexOf("/Scripts/bootstrap.js"));
                Assert.All(assets, a => Assert.Equal(HttpStatusCode.OK, client.GetAsync(a).Result.StatusCode));
            }
        }

        [Fact]
        public void The_url_table_is_served_as_plain_javascript()
        {
            using (var client = _app.Client())
            {
                var response = client.GetAsync("/JavaScriptSettings").Result;
                var script = response.Content.ReadAsStringAsync().Result;

                Assert.Equal("text/javascript", response.Content.Headers.ContentType.MediaType);
                Assert.DoesNotContain("<script", script);
                Assert.Contains("var getClientsAction = \"/Clients/GetClients\";", script);
            }
        }
    }
}
