using System;
using System.Data.SqlClient;
using System.IO;
using Moq;
using SimpleInjector;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.ModuleLoader_;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using Xunit;

namespace SYRATO.SELLEZO.DataAccess.Tests
{
    /// <summary>
    /// Joins the data-access module the way the ServerService does (MEF module loader into a
    /// SimpleInjector container) on the SQL Server stand-in. The SELLEZO database is dropped and
    /// created again from the EF model; a small VCS database is made for the VCS handlers. The
    /// connection service, PCSv2 client and product manager of other modules are mocked.
    /// </summary>
    public sealed class DataAccessFixture
    {
        public const string Server = "Data Source=127.0.0.1,1433;User ID=sa;Password=Sellezo-Test-1;Connect Timeout=15;";
        public const string VcsConnectionString = Server + "Initial Catalog=SellezoVcsTests";
        public static readonly Guid PermissionId = Guid.NewGuid();

        public ICommandProcessor Commands { get; }
        public IQueryProcessor Queries { get; }

        public DataAccessFixture()
        {
            using (var context = new SellezoContext())
            {
                if (context.Database.Exists())
                    context.Database.Delete();
            }
            CreateVcsDatabase();

            var connections = new Mock<IConnectionInfoService>();
            connections.Setup(x => x.GetDefaultConnectionString(9000)).Returns(VcsConnectionString);
            connections.Setup(x => x.GetConnectionTypes()).Returns(new[] { new SYRATO.ConnectionInfoServiceShared.DataContracts.ConnectionType { ApplicationId = 9000, Name = "VCS", Kind = SYRATO.ConnectionInfoServiceShared.DataContracts.Kind.Database } });
            connections.As<IConnectionInfoServiceClient>().Setup(x => x.GetDefaultConnectionString(9000)).Returns(VcsConnectionString);
            var pcs = new Mock<IPCSv2Client>();
            pcs.Setup(x => x.GetCommonConfiguration("Licenses")).Returns(new CommonConfiguration { Name = "Licenses", Config = "[]" });
            pcs.Setup(x => x.GetPermissions()).Returns(new[] { new Permission { Id = PermissionId, ApplicationId = 9000, Name = "Kasse", Path = "VCS/Kasse" } });
            pcs.Setup(x => x.GetProducts()).Returns(new[] { new Product { ApplicationId = 9000, ApplicationName = "Vehicle Calculation System" } });
            var products = new Mock<IProductInfoManager>();
            products.Setup(x => x.GetSyratoProducts()).Returns(new[] { new SYRATO.SELLEZO.SharedContracts_.DataContracts.SyratoProductInfo { ApplicationId = 9000, ApplicationName = "Vehicle Calculation System" } });

            var container = new Container();
            container.RegisterInstance(connections.Object);
            container.RegisterInstance(pcs.Object);
            container.RegisterInstance(products.Object);
            container.LoadModules(Path.GetDirectoryName(typeof(DataAccessFixture).Assembly.Location), "SYRATO.SELLEZO.DataAccess.dll");
            // Builds every registered handler once, so a handler that cannot be resolved fails here.
            container.Verify();
            Commands = container.GetInstance<ICommandProcessor>();
            Queries = container.GetInstance<IQueryProcessor>();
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

        /// <summary>
        /// The VCS tables and columns the handlers read, with one main company (contact -10).
        /// </summary>
        private static void CreateVcsDatabase()
        {
            Execute(Server + "Initial Catalog=master", "IF DB_ID('SellezoVcsTests') IS NOT NULL DROP DATABASE [SellezoVcsTests]");
            Execute(Server + "Initial Catalog=master", "CREATE DATABASE [SellezoVcsTests]");
            Execute(VcsConnectionString, @"
CREATE TABLE ApplicationParameters (RecordID int, ApPaApplicationID int, ApPaParameterID int, ApPaTextValue nvarchar(255), ApPaNumericValue float, ApPaDateValue datetime, CreateDate datetime, CreateBy nvarchar(50), ChangeDate datetime, ChangeBy nvarchar(50));
CREATE TABLE SystemCounter (SyCoTableFieldName nvarchar(100), SyCoCondition int, SyCoFieldValue int, SyCoNCondition nvarchar(100));
CREATE TABLE Company (CompCompId int, CompAddrID int, CompDescription1 nvarchar(100), CompPostageAdress nvarchar(255));
CREATE TABLE Adress (AdreAddrId int, AdreStrasse nvarchar(100), AdrePlz nvarchar(20), AdreOrt nvarchar(100), AdreSearchField nvarchar(100));
CREATE TABLE Ansprechpartner (AnspAddrId int, AnspContactID int, AnspDied int, AnspName nvarchar(100));
CREATE TABLE CashTerminals (CaTeTerminalID int, CaTeCompanyID int, CaTeSerialNumber nvarchar(50), CaTeDisabled int);
CREATE TABLE CashDocuments (CaDoTerminalID int, CaDoResetID int, CaDoDocType int);
CREATE TABLE Staff (StafStaffID int, StafSignature nvarchar(50), StafShortName nvarchar(50), StafStaffNr nvarchar(20), StafCompId int, StafActive int);
CREATE TABLE TseConfiguration (CompanyId int, TseSerialNo nvarchar(50), TseConfiguration nvarchar(max), TseInformation nvarchar(max), TseFccInformation nvarchar(max), Deactivated int);
CREATE TABLE ApplicationParaComp (APaCCompanyId int, APaCApplicationID int, APaCParameterID int, APaCDateValue datetime);
CREATE TABLE WPTRessources (WResCompanyID int, WResRessourceID int, WResDescription nvarchar(100), WResDisabled int, WResRessorceGroup int);
CREATE TABLE WPTRessGroups (WRGrCompanyID int, WRGrGroupID int, WRGrType int);
CREATE TABLE AppLog (ApLComputerName nvarchar(100), ApLAppName nvarchar(100), ApLComputerIP nvarchar(50), ChangeDate datetime, ApLAppID nvarchar(10), ApLVersion nvarchar(50));
INSERT INTO Company VALUES (1, 10, 'Max Mustermann GmbH', 'Max Mustermann GmbH * Hauptstr. 1 * 1010 Wien');
INSERT INTO Adress VALUES (10, 'Hauptstr. 1', '1010', 'Wien', 'Mustermann');
INSERT INTO Ansprechpartner VALUES (10, -10, 0, 'Max Mustermann');
INSERT INTO CashTerminals VALUES (1, 1, 'KT-1', 0), (2, 1, 'KT-2', 1);
INSERT INTO CashDocuments VALUES (1, 0, 10);
INSERT INTO Staff VALUES (1, ' ', 'MM', '007', 1, 1), (2, 'Eva', 'EV', '008', 1, 0);
INSERT INTO TseConfiguration VALUES (1, 'TSE-1', '{}', 'aktiv', 'FCC', 0), (1, 'TSE-0', '{}', 'alt', 'FCC', 1);
INSERT INTO ApplicationParaComp VALUES (1, 110000, 110039, '2026-01-01');
INSERT INTO WPTRessources VALUES (1, 3, 'Werkstatt Max', 0, 1), (1, 4, 'Alt', 1, 1);
INSERT INTO WPTRessGroups VALUES (1, 1, -225);
INSERT INTO AppLog VALUES ('PC-1', 'VCS', '10.0.0.1', GETDATE(), '9000', '9.2.0.1'), ('PC-2', 'VCS', '10.0.0.2', GETDATE(), '9000', '10.1.0.1');");
        }
    }

    [CollectionDefinition("DataAccess")]
    public class DataAccessCollection : ICollectionFixture<DataAccessFixture>
    {
    }
}
