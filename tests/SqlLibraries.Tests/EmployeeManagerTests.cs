using System;
using System.Linq;
using SYRATO.EmployeeManager;
using SYRATO.EmployeeManager.Contracts.DataContracts;
using Xunit;

namespace SqlLibraries.Tests
{
    /// <summary>SYRATO.EmployeeManager as SYRATO.SELLEZO.Communication's EmployeeManagerFactory builds it, on a small Staff table.</summary>
    public class EmployeeManagerTests
    {
        private static IManager CreateManager() =>
            new EmployeeManagerFactory().UseDataAccessSql(new DataAccessConfigurationSql { ConnectionString = Db.ConnectionString }).CreateEmployeeManager();

        private static void CreateTables(bool noResponsibleColumn = true, bool tcsColumn = true)
        {
            Db.SystemCounter();
            Db.Table("Staff", "StafCompId int NOT NULL, StafStaffID int NOT NULL, StafAddrId int NULL, StafContactId int NULL, StafShortName nvarchar(50), " +
                              "StafStaffNr nvarchar(50), StafSignature nvarchar(50), StafPhone nvarchar(50), StafActive bit NOT NULL, Stafemail nvarchar(50), " +
                              "StafStaffFunction int NOT NULL, StafStaffArea int NULL, StafSection int NULL, StafCalRightsRead nvarchar(50), StafCalRightsWrite nvarchar(50)" +
                              (noResponsibleColumn ? ", StafNoResponsibleForJob bit NOT NULL DEFAULT 0" : "") +
                              (tcsColumn ? ", StafTCSEmployeeGUI uniqueidentifier NULL" : ""));
            Db.Table("StaffFreifelder", "StFrStaffID int NOT NULL, StFrCompId int NOT NULL");
            Db.Table("Staff2StaffGroups", "StStGroupID int NOT NULL, StStStaffID int NOT NULL, StStPresence int NOT NULL, StStActive bit NOT NULL");
            Db.Table("DBVersion", "DbVeAppID int, DbVeVersion int", false);
            const string insert = "INSERT INTO Staff (StafCompId, StafStaffID, StafAddrId, StafContactId, StafShortName, StafStaffNr, StafSignature, StafActive, StafStaffFunction, StafStaffArea, StafCalRightsRead, RecordID) " +
                                  "VALUES (@c, @id, @a, @k, @n, @nr, @s, @act, 3, 4, 'R', @id)";
            Db.Exec(insert, new[]
            {
                new { c = 1, id = 0, a = (int?)null, k = (int?)null, n = "System", nr = "", s = "", act = true },
                new { c = 1, id = 11, a = (int?)5, k = (int?)6, n = "Meier", nr = "P11", s = "ME", act = true },
                new { c = 1, id = 12, a = (int?)0, k = (int?)0, n = "Huber", nr = "P12", s = "HU", act = false },
                new { c = 1, id = 13, a = (int?)null, k = (int?)null, n = "Kunz", nr = "P13", s = "KU", act = true },
                new { c = 2, id = 21, a = (int?)7, k = (int?)8, n = "Roth", nr = "P21", s = "RO", act = true },
            });
            if (noResponsibleColumn)
                Db.Exec("UPDATE Staff SET StafNoResponsibleForJob = 1 WHERE StafStaffID = 13");
            Db.Exec("INSERT INTO Staff2StaffGroups (StStGroupID, StStStaffID, StStPresence, StStActive, RecordID) VALUES (100, 11, 1, 1, 1), (101, 11, 2, 0, 2), (100, 12, 1, 1, 3)");
        }

        [Fact]
        public void Reads_AllByCompanyActiveJobResponsibleAndSingle()
        {
            CreateTables();
            var manager = CreateManager();

            Assert.Equal(new[] { 11, 12, 13, 21 }, manager.GetAllEmployees().Select(e => e.Key.Id).OrderBy(i => i));
            Assert.Equal(3, manager.GetEmployees(new CompanyKey { Id = 1 }).Count());
            Assert.Equal(new[] { 11, 13 }, manager.GetActivEmployees(1).Select(e => e.Key.Id).OrderBy(i => i));
            // before DB version 552 the job-responsible flag is not looked at
            Assert.Equal(2, manager.GetJobResponsibleEmployees(new CompanyKey { Id = 1 }).Count());
            Db.Exec("INSERT INTO DBVersion VALUES (9000, 552)");
            Assert.Equal(11, manager.GetJobResponsibleEmployees(new CompanyKey { Id = 1 }).Single().Key.Id);

            var meier = manager.GetEmployee(new EmployeeKey { CompanyId = 1, Id = 11 });
            Assert.Equal(("Meier", "P11", "ME", true, 5, 6), (meier.ShortName, meier.PersonnelNumber, meier.Signature, meier.Active, meier.AddressKey.AddressId, meier.AddressKey.ContactId));
            Assert.Null(manager.GetEmployee(new EmployeeKey { CompanyId = 2, Id = 11 }));
            Assert.Null(manager.GetEmployees(new CompanyKey { Id = 1 }).Single(e => e.Key.Id == 12).AddressKey);
            Assert.Throws<ArgumentException>(() => manager.GetActivEmployees(0));
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(false, false)]
        public void Clone_CopiesStaffWithGroups_ForEachStaffSchema(bool noResponsibleColumn, bool tcsColumn)
        {
            CreateTables(noResponsibleColumn, tcsColumn);
            var tcs = Guid.NewGuid();

            var key = CreateManager().CloneEmployee(new CloneEmployeeParams
            {
                SourceEmployeeId = 13, DisplayName = "Neu", PersonnelNumber = "P99", Phone = "123", Email = "neu@example.com",
                Username = "Admin", LinkToTcsEmployee = tcs
            });

            Assert.Equal((1, 22), (key.CompanyId, key.Id)); // next staff number after the highest one
            var row = Db.Row("SELECT * FROM Staff WHERE StafStaffID = 22");
            Assert.Equal(("Neu", "P99", "123", "neu@example.com", true, 3, 4, "R", "Admin"),
                ((string)row.StafShortName, (string)row.StafStaffNr, (string)row.StafPhone, (string)row.Stafemail, (bool)row.StafActive,
                 (int)row.StafStaffFunction, (int)row.StafStaffArea, (string)row.StafCalRightsRead, (string)row.CreateBy));
            if (noResponsibleColumn) Assert.True((bool)row.StafNoResponsibleForJob);
            if (tcsColumn) Assert.Equal(tcs, (Guid)row.StafTCSEmployeeGUI);
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM StaffFreifelder WHERE StFrStaffID = 22 AND StFrCompId = 1"));
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM Staff2StaffGroups WHERE StStStaffID = 22"));

            key = CreateManager().CloneEmployee(new CloneEmployeeParams { SourceEmployeeId = 11, CloneEmployeeId = 50, DisplayName = "Zweiter" });
            Assert.Equal(50, key.Id);
            Assert.Equal("100:1:True,101:2:False", string.Join(",", Db.Rows(
                "SELECT StStGroupID, StStPresence, StStActive FROM Staff2StaffGroups WHERE StStStaffID = 50 ORDER BY StStGroupID")
                .Select(g => $"{g.StStGroupID}:{g.StStPresence}:{g.StStActive}")));
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(DISTINCT RecordID) FROM Staff2StaffGroups WHERE StStStaffID = 50"));
        }

        [Fact]
        public void Deactivate_ClearsActiveFlag_AndWrongInputIsRefused()
        {
            CreateTables();
            var manager = CreateManager();

            manager.DeactivateEmployee(11);

            Assert.False(manager.GetEmployee(new EmployeeKey { CompanyId = 1, Id = 11 }).Active);
            Assert.True(manager.GetEmployee(new EmployeeKey { CompanyId = 2, Id = 21 }).Active);
            Assert.Throws<ArgumentNullException>(() => manager.DeactivateEmployee(0));
            Assert.Throws<ArgumentException>(() => manager.GetEmployee(new EmployeeKey { CompanyId = 0, Id = 11 }));
            var e = Assert.Throws<Exception>(() => manager.CloneEmployee(new CloneEmployeeParams { SourceEmployeeId = 77, DisplayName = "X" }));
            Assert.Contains("[77]", e.Message);
            Assert.Throws<ArgumentException>(() => manager.CloneEmployee(new CloneEmployeeParams { SourceEmployeeId = 11, DisplayName = " " }));
            Assert.Throws<InvalidOperationException>(() => new EmployeeManagerFactory().CreateEmployeeManager());
        }
    }
}
