using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Threading;
using Moq;
using SimpleInjector;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SYRATO.SELLEZO.ServerComponents_;
using Xunit;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    /// <summary>
    /// The ServerService's modules as it joins them: DataAccess and ServerComponents loaded into one
    /// SimpleInjector container, the PCSv2 client decorated by the offline cache, on the SQL Server
    /// stand-in (SELLEZO database made from the EF model, a small VCS database). Modules of other
    /// folders (PCSv2 transport, EvsaNex, licence service, OLS client, config reader) are mocked.
    /// </summary>
    public sealed class ServerComponentsFixture
    {
        public const string Server = "Data Source=127.0.0.1,1433;User ID=sa;Password=Sellezo-Test-1;Connect Timeout=15;";
        public const string VcsConnectionString = Server + "Initial Catalog=SellezoServerComponentsVcs";

        public Container Container { get; }
        public Mock<IPCSv2Client> Pcs { get; } = new Mock<IPCSv2Client>();
        public Mock<IEvsaNex> EvsaNex { get; } = new Mock<IEvsaNex>();
        public Mock<IConfigReader> ConfigReader { get; } = new Mock<IConfigReader>();

        public ServerComponentsFixture()
        {
            using (var context = new SellezoContext())
            {
                if (context.Database.Exists())
                    context.Database.Delete();
            }
            CreateVcsDatabase();

            EvsaNex.SetupGet(x => x.OsaId).Returns(new Guid("1c8b6a3e-2f0d-4a51-9d7e-5b2a0c4e8f11"));
            EvsaNex.SetupGet(x => x.SellezoId).Returns("SZ-4711");
            Pcs.Setup(x => x.GetProducts()).Returns(new[]
            {
                new Product { ApplicationId = 195100, ApplicationName = "SELLEZO Client", ApplicationSetupRegex = @"^SellezoClient.*\.exe$" },
                new Product { ApplicationId = 110000, ApplicationName = "Desktop", ApplicationSetupRegex = @"^Desktop.*\.exe$" }
            });

            var container = new Container();
            container.RegisterInstance(Pcs.Object);
            container.RegisterDecorator<IPCSv2Client, PCSv2ClientDecorator>(Lifestyle.Singleton);
            container.RegisterInstance(EvsaNex.Object);
            container.RegisterInstance(ConfigReader.Object);
            container.RegisterInstance(new Mock<ILicenseService>().Object);
            container.RegisterInstance(new Mock<IOnlineLicenseServiceSellezo>().Object);
            container.RegisterInstance(new Mock<IServiceInfoCollector>().Object);
            var directory = Path.GetDirectoryName(typeof(ServerComponentsFixture).Assembly.Location);
            container.LoadModules(directory, "SYRATO.SELLEZO.DataAccess.dll");
            container.LoadModules(directory, "SYRATO.SELLEZO.ServerComponents.dll");
            Container = container;
        }

        /// <summary>
        /// Runs WCF opens and calls on a thread of their own: under mono, net.tcp's TransactionFlowBindingElement
        /// leaves an ambient transaction on the opening thread, which later SQL connections there would join.
        /// </summary>
        public static void OnOwnThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
        }

        public static void Execute(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The VCS tables the TSE queries read.</summary>
        private static void CreateVcsDatabase()
        {
            Execute(Server + "Initial Catalog=master", "IF DB_ID('SellezoServerComponentsVcs') IS NOT NULL DROP DATABASE [SellezoServerComponentsVcs]");
            Execute(Server + "Initial Catalog=master", "CREATE DATABASE [SellezoServerComponentsVcs]");
            Execute(VcsConnectionString, @"
CREATE TABLE ApplicationParameters (ApPaParameterID int, ApPaNumericValue float);
CREATE TABLE CashTerminals (CaTeCompanyID int, CaTeSerialNumber nvarchar(50), CaTeDisabled int);
CREATE TABLE TseConfiguration (CompanyId int, TseConfiguration nvarchar(max), TseFccInformation nvarchar(max), TseInformation nvarchar(max), TseSerialNo nvarchar(50), Deactivated int);
CREATE TABLE ApplicationParaComp (APaCCompanyId int, APaCDateValue datetime, APaCParameterID int, APaCApplicationID int);
INSERT INTO ApplicationParameters VALUES (112, 1);
INSERT INTO CashTerminals VALUES (1, 'KASSE-1', 0), (1, 'KASSE-ALT', 1), (2, 'KASSE-2', 0);");
        }
    }

    /// <summary>Plays a remote HTTP API on the loopback: the handler sets status and headers and returns the body.</summary>
    public sealed class LoopbackHttp : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly string Url = $"http://127.0.0.1:{SignalRHubTests.FreePort()}/";

        public LoopbackHttp(Func<HttpListenerRequest, HttpListenerResponse, byte[]> handler)
        {
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); } catch { return; }
                    context.Response.ContentType = "application/json";
                    var body = handler(context.Request, context.Response);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();
    }

    [CollectionDefinition("ServerComponents")]
    public class ServerComponentsCollection : ICollectionFixture<ServerComponentsFixture>
    {
    }
}
