using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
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
            start.EnvironmentVariables["WEBAPP_STATE"] = Path.Combine(Path.GetTempPath(), "sellezo-webapp-test");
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
            Process.Start("kill", "-TERM -" + _process.Id)?.WaitForExit();
            _process.WaitForExit(10000);
        }
    }

    public class WebAppTests : IClassFixture<RunningWebApp>
    {
        private readonly RunningWebApp _app;

        public WebAppTests(RunningWebApp app)
        {
            _app = app;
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
                Assert.True(assets.IndexOf("/Scripts/jquery-3.7.1.js") < assets.IndexOf("/Scripts/bootstrap.js"));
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
