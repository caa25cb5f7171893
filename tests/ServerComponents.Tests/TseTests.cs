using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using Xunit;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    /// <summary>
    /// Plays the Fiskal Cloud Connector's REST API on the loopback: a client-credentials token per cash
    /// terminal (serial number and password), then the export of one day's transactions as base64, or
    /// NO_DATA_AVAILABLE for a day it has nothing for.
    /// </summary>
    public sealed class FiskalCloudConnector : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Passwords = new Dictionary<string, string>();
        public readonly Dictionary<(string ClientId, DateTime Day), byte[]> Exports = new Dictionary<(string, DateTime), byte[]>();
        public readonly string Url = $"http://127.0.0.1:{SignalRHubTests.FreePort()}";

        public FiskalCloudConnector()
        {
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                var (status, body) = Answer(context.Request);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, string) Answer(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/oauth/token")
            {
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Replace("Basic ", string.Empty))).Split(':');
                var form = new StreamReader(request.InputStream).ReadToEnd();
                if (!form.Contains("grant_type=client_credentials") || !Passwords.TryGetValue(credentials[0], out var password) || password != credentials[1])
                    return (401, "{\"error\":\"invalid_client\"}");
                var token = Guid.NewGuid().ToString("N");
                lock (_tokens) _tokens[token] = credentials[0];
                return (200, "{\"access_token\":\"" + token + "\",\"token_type\":\"bearer\",\"expires_in\":\"300\"}");
            }

            string clientId;
            lock (_tokens)
                if (!_tokens.TryGetValue(authorization.Replace("Bearer ", string.Empty), out clientId) || clientId != request.QueryString["clientId"])
                    return (401, "{\"code\":\"UNAUTHORIZED\"}");
            var start = DateTime.Parse(request.QueryString["startDate"]).ToUniversalTime();
            var end = DateTime.Parse(request.QueryString["endDate"]).ToUniversalTime();
            var days = Exports.Where(x => x.Key.ClientId == clientId && x.Key.Day.ToUniversalTime() >= start && x.Key.Day.ToUniversalTime() < end).ToList();
            return days.Any()
                ? (200, Convert.ToBase64String(days.SelectMany(x => x.Value).ToArray()))
                : (404, "{\"code\":\"NO_DATA_AVAILABLE\"}");
        }

        public void Dispose() => _listener.Close();
    }

    [Collection("ServerComponents")]
    public class TseTests
    {
        private readonly ServerComponentsFixture _fixture;

        public TseTests(ServerComponentsFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ArchivesEachMissingDayOfEveryTerminalAndExportsItUnzipped()
        {
            var today = DateTime.Today;
            using (var fcc = new FiskalCloudConnector())
            {
                fcc.Passwords["KASSE-1"] = "geheim";
                fcc.Exports[("KASSE-1", today.AddDays(-3))] = Encoding.ASCII.GetBytes("tar-day-3");
                fcc.Exports[("KASSE-1", today.AddDays(-1))] = Encoding.ASCII.GetBytes("tar-day-1");
                // The VCS database is found through the connection-info service's default for application 9000.
                _fixture.Container.GetInstance<IConnectionInfoService>().AddOrUpdateConnection(new ConnectionBase("VCS", 9000, ServerComponentsFixture.VcsConnectionString));
                ServerComponentsFixture.Execute(ServerComponentsFixture.VcsConnectionString,
                    "INSERT INTO TseConfiguration VALUES (1, '{\"Url\":\"" + fcc.Url + "\"}', '{\"CashPointPasswort\":\"geheim\"}', 'DF', 'TSE-1', 0);" +
                    $"INSERT INTO ApplicationParaComp VALUES (1, '{today.AddDays(-3):yyyy-MM-dd}', 110039, 110000)");
                var tseClient = _fixture.Container.GetInstance<ITseClient>();

                var protocols = tseClient.ArchiveTseData();

                // Company 2 has no TSE configuration; company 1's disabled terminal is not asked for.
                Assert.All(protocols, x => Assert.Equal(("KASSE-1", 1, "SZ-4711"), (x.CashTerminalSerialNumber, x.CompanyId, x.SellezoId)));
                Assert.Equal(new DateTime?[] { today.AddDays(-3), null, today.AddDays(-1) }, protocols.Select(x => x.DataDate));
                Assert.Equal(new[] { true, false, true }, protocols.Select(x => x.HasData));

                var exports = _fixture.Container.GetInstance<ITseApi>().GetTseProtocolEntryInfoForExport(1, "KASSE-1", today.AddDays(-5), today).OrderBy(x => x.Date).ToList();
                Assert.Equal(new[] { "tar-day-3", "tar-day-1" }, exports.Select(x => Encoding.ASCII.GetString(x.TseData)));
                Assert.Equal(2, _fixture.Container.GetInstance<ITseApi>().GetTseProtocolEntryInfos(1, "KASSE-1", today.AddDays(-5), today).Count());

                // Archived today: the next run starts today and has nothing to fetch before it.
                Assert.Empty(tseClient.ArchiveTseData());
            }
        }

        [Fact]
        public void AWrongTerminalPasswordStopsTheRunAndAForeignVersionArchivesNothing()
        {
            using (var fcc = new FiskalCloudConnector())
            {
                fcc.Passwords["KASSE-2"] = "richtig";
                _fixture.Container.GetInstance<IConnectionInfoService>().AddOrUpdateConnection(new ConnectionBase("VCS", 9000, ServerComponentsFixture.VcsConnectionString));
                ServerComponentsFixture.Execute(ServerComponentsFixture.VcsConnectionString,
                    "DELETE FROM TseConfiguration; INSERT INTO TseConfiguration VALUES (2, '{\"Url\":\"" + fcc.Url + "\"}', '{\"CashPointPasswort\":\"falsch\"}', 'DF', 'TSE-2', 0);" +
                    $"INSERT INTO ApplicationParaComp VALUES (2, '{DateTime.Today.AddDays(-2):yyyy-MM-dd}', 110039, 110000)");
                var tseClient = _fixture.Container.GetInstance<ITseClient>();

                var error = Assert.ThrowsAny<Exception>(() => tseClient.ArchiveTseData());
                Assert.Contains("invalid_client", error.Message);

                ServerComponentsFixture.Execute(ServerComponentsFixture.VcsConnectionString, "UPDATE ApplicationParameters SET ApPaNumericValue = 0 WHERE ApPaParameterID = 112");
                try
                {
                    Assert.Null(tseClient.ArchiveTseData());
                }
                finally
                {
                    ServerComponentsFixture.Execute(ServerComponentsFixture.VcsConnectionString, "UPDATE ApplicationParameters SET ApPaNumericValue = 1 WHERE ApPaParameterID = 112; DELETE FROM TseConfiguration");
                }
            }
        }
    }
}
