using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using Xunit;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    /// <summary>
    /// TSE archive: the VCS database (found through the connection-info default of application 9000) names
    /// the terminals and their Fiskal Cloud Connector; the archive goes into the SELLEZO database and comes
    /// back through the TSE API.
    /// </summary>
    [Collection("ServerComponents")]
    public class TseTests
    {
        private readonly ServerComponentsFixture _fixture;
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly Dictionary<(string, DateTime), string> _exports = new Dictionary<(string, DateTime), string>();
        private readonly HashSet<string> _tokens = new HashSet<string>();

        public TseTests(ServerComponentsFixture fixture)
        {
            _fixture = fixture;
            fixture.Container.GetInstance<IConnectionInfoService>().AddOrUpdateConnection(new ConnectionBase("VCS", 9000, ServerComponentsFixture.VcsConnectionString));
        }

        /// <summary>
        /// The Fiskal Cloud Connector: a client-credentials token per terminal (serial number, password), then
        /// one day's export as base64, or NO_DATA_AVAILABLE.
        /// </summary>
        private byte[] FiskalCloudConnector(HttpListenerRequest request, HttpListenerResponse response)
        {
            var authorization = (request.Headers["Authorization"] ?? " ").Split(' ')[1];
            string answer;
            if (request.Url.AbsolutePath == "/oauth/token")
            {
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization)).Split(':');
                var token = credentials[0] + ":" + Guid.NewGuid().ToString("N");
                var valid = new StreamReader(request.InputStream).ReadToEnd().Contains("grant_type=client_credentials")
                            && _passwords.TryGetValue(credentials[0], out var password) && password == credentials[1] && _tokens.Add(token);
                response.StatusCode = valid ? 200 : 401;
                answer = valid ? "{\"access_token\":\"" + token + "\"}" : "{\"error\":\"invalid_client\"}";
            }
            else if (!_tokens.Contains(authorization) || !authorization.StartsWith(request.QueryString["clientId"] + ":"))
                (response.StatusCode, answer) = (401, "{}");
            else if (_exports.TryGetValue((request.QueryString["clientId"], DateTime.Parse(request.QueryString["startDate"]).Date), out var export))
                answer = Convert.ToBase64String(Encoding.ASCII.GetBytes(export));
            else
                (response.StatusCode, answer) = (404, "{\"code\":\"NO_DATA_AVAILABLE\"}");
            return Encoding.UTF8.GetBytes(answer);
        }

        private void Configure(LoopbackHttp fcc, int company, string password, DateTime start) => ServerComponentsFixture.Execute(ServerComponentsFixture.VcsConnectionString,
            $"DELETE FROM TseConfiguration; INSERT INTO TseConfiguration VALUES ({company}, '{{\"Url\":\"{fcc.Url.TrimEnd('/')}\"}}', '{{\"CashPointPasswort\":\"{password}\"}}', 'DF', 'TSE', 0);" +
            $"INSERT INTO ApplicationParaComp VALUES ({company}, '{start:yyyy-MM-dd}', 110039, 110000)");

        [Fact]
        public void ArchivesEachMissingDayOfEveryTerminalAndExportsItUnzipped()
        {
            var today = DateTime.Today;
            _passwords["KASSE-1"] = "geheim";
            _exports[("KASSE-1", today.AddDays(-3))] = "tar-day-3";
            _exports[("KASSE-1", today.AddDays(-1))] = "tar-day-1";
            using (var fcc = new LoopbackHttp(FiskalCloudConnector))
            {
                Configure(fcc, 1, "geheim", today.AddDays(-3));
                var tseClient = _fixture.Container.GetInstance<ITseClient>();

                var protocols = tseClient.ArchiveTseData();

                // Company 2 has no TSE configuration; company 1's disabled terminal is left out.
                Assert.All(protocols, x => Assert.Equal(("KASSE-1", 1, "SZ-4711"), (x.CashTerminalSerialNumber, x.CompanyId, x.SellezoId)));
                Assert.Equal(new DateTime?[] { today.AddDays(-3), null, today.AddDays(-1) }, protocols.Select(x => x.DataDate));
                Assert.Equal(new[] { true, false, true }, protocols.Select(x => x.HasData));

                var tseApi = _fixture.Container.GetInstance<ITseApi>();
                var exports = tseApi.GetTseProtocolEntryInfoForExport(1, "KASSE-1", today.AddDays(-5), today).OrderBy(x => x.Date);
                Assert.Equal(new[] { "tar-day-3", "tar-day-1" }, exports.Select(x => Encoding.ASCII.GetString(x.TseData)));
                Assert.Equal(2, tseApi.GetTseProtocolEntryInfos(1, "KASSE-1", today.AddDays(-5), today).Count());

                // Archived today: the next run starts today and has nothing to fetch before it.
                Assert.Empty(tseClient.ArchiveTseData());
            }
        }

        [Fact]
        public void AWrongTerminalPasswordStopsTheRunAndAForeignVersionArchivesNothing()
        {
            _passwords["KASSE-2"] = "richtig";
            using (var fcc = new LoopbackHttp(FiskalCloudConnector))
            {
                Configure(fcc, 2, "falsch", DateTime.Today.AddDays(-2));
                var tseClient = _fixture.Container.GetInstance<ITseClient>();

                Assert.Contains("invalid_client", Assert.ThrowsAny<Exception>(() => tseClient.ArchiveTseData()).Message);

                ServerComponentsFixture.Execute(ServerComponentsFixture.VcsConnectionString, "UPDATE ApplicationParameters SET ApPaNumericValue = 0");
                try
                {
                    Assert.Null(tseClient.ArchiveTseData());
                }
                finally
                {
                    ServerComponentsFixture.Execute(ServerComponentsFixture.VcsConnectionString, "UPDATE ApplicationParameters SET ApPaNumericValue = 1; DELETE FROM TseConfiguration");
                }
            }
        }
    }
}
