using System;
using System.Linq;
using Microsoft.Win32;
using SYRATO.Vb6Foundation.DatabaseFunctions_;
using SYRATO.Vb6Foundation.DataContracts;
using SYRATO.Vb6Foundation.DataContracts.AppLog;
using SYRATO.Vb6Foundation.DataContracts.AppParameters;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
using SYRATO.Vb6Foundation.OperationContracts;
using Xunit;
using Company = SYRATO.Vb6Foundation.DataContracts.AppCompanyParameters;
using User = SYRATO.Vb6Foundation.DataContracts.AppUserParameters;

namespace SqlLibraries.Tests
{
    /// <summary>SYRATO.Vb6Foundation.DatabaseFunctions on its own tables.</summary>
    public class DatabaseFunctionsTests
    {
        private static readonly string Cs = Db.ConnectionString;

        [Fact]
        public void AppParameters_SaveInsertsThenUpdates_AndReadsBack()
        {
            Db.SystemCounter();
            Db.Table("ApplicationParameters", "ApPaApplicationID int NOT NULL, ApPaParameterID int NOT NULL, ApPaTextValue nvarchar(255) NULL, ApPaNumericValue float NULL, ApPaDateValue datetime NULL");
            Db.Exec("INSERT INTO ApplicationParameters (ApPaApplicationID, ApPaParameterID, ApPaNumericValue, RecordID) VALUES (9000, 1, 2.5, 41)");
            IAppParameters appParameters = new AppParameters();

            appParameters.SaveParameter(new WriteAppParameters(Cs, 9000, 205, "Tester", "neu", 1, new DateTime(2024, 5, 6)));
            appParameters.SaveParameter(new WriteAppParameters(Cs, 9000, 205, "Tester", null, 3, null));

            var list = appParameters.GetList(Cs).ToList();
            Assert.Equal(2, list.Count);
            var saved = appParameters.GetFirstOrDefault(new GetFirstOrDefaultParams(Cs, 9000, 205));
            Assert.Equal(3d, saved.NumericValue);
            Assert.Null(saved.TextValue);
            Assert.Null(saved.DateValue);
            Assert.Equal(2.5, appParameters.GetFirstOrDefaultFromList(new GetFirstOrDefaultFromListParams(9000, 1, list)).NumericValue);
            Assert.Null(appParameters.GetFirstOrDefault(new GetFirstOrDefaultParams(Cs, 9000, 999)));
            // the new row got the next RecordID after the highest one in the table
            Assert.Equal(42, Db.Scalar<int>("SELECT RecordID FROM ApplicationParameters WHERE ApPaParameterID = 205"));
            Assert.Throws<ArgumentNullException>(() => appParameters.SaveParameter(new WriteAppParameters(Cs, 9000, 1, "", "x", 0, null)));
        }

        [Fact]
        public void CompanyAndUserParameters_AreKeptPerCompanyAddressAndUser()
        {
            Db.SystemCounter();
            Db.Table("ApplicationParaComp", "APaCCompanyId int, APaCAddrID int, APaCParameterID int, APaCApplicationID int, APaCNumericValue float, APaCDateValue datetime, APaCTextValue nvarchar(255)");
            Db.Table("UserSpecParameters", "UsPaApplicationID int, UsPaCompanyID int, UsPaUserID int, UsPaParameterID int, UsPaNumericValue float, UsPaDateValue datetime, UsPaTextValue nvarchar(255), UsPaConGroupID int");
            IAppCompanyParameters company = new AppCompanyParameters();
            company.SaveParameter(new Company.WriteAppCompanyParameter(Cs, 1, 10, 9000, 5, "Tester", "A", 1, null));
            company.SaveParameter(new Company.WriteAppCompanyParameter(Cs, 1, 10, 9000, 6, "Tester", "B", 2, null));
            company.SaveParameter(new Company.WriteAppCompanyParameter(Cs, 2, 10, 9000, 5, "Tester", "C", 3, null));
            company.SaveParameter(new Company.WriteAppCompanyParameter(Cs, 1, 10, 9000, 5, "Tester", "A2", 4, null));

            var list = company.GetList(new GetListParams(Cs, 1, 10)).ToList();
            Assert.Equal(new[] { "A2", "B" }, list.Select(p => p.TextValue).OrderBy(t => t));
            Assert.Equal("C", company.GetFirstOrDefault(new Company.GetFirstOrDefaultParams(Cs, 2, 10, 9000, 5)).TextValue);
            Assert.Equal(3, Db.Scalar<int>("SELECT MAX(RecordID) FROM ApplicationParaComp"));

            IAppUserParameters user = new AppUserParameters();
            user.SaveParameter(new WriteAppUserParameter(Cs, 7, 1, "Tester", 9000, 5, "U", 1, null));
            user.SaveParameter(new WriteAppUserParameter(Cs, 7, 1, "Tester", 9000, 5, "U2", 2, null));
            user.SaveParameter(new WriteAppUserParameter(Cs, 8, 1, "Tester", 9000, 5, "V", 1, null));
            Assert.Equal("U2", user.GetList(new GetUserListParams(Cs, 1, 7)).Single().TextValue);
            Assert.Equal("V", user.GetFirstOrDefault(new User.GetFirstOrDefaultUserParams(Cs, 1, 8, 9000, 5)).TextValue);
        }

        [Fact]
        public void AppLog_KeepsOneRowPerMonthAndCountsRuns()
        {
            Db.SystemCounter();
            Db.Drop("AppLog");
            AppLog.WriteAppLog(new AppLogParams(Cs, 9000, "Test", ApplicationType.Application)); // no table: skipped

            Db.Table("AppLog", "ApLAppID int, ApLAppName nvarchar(50), ApLComputerName nvarchar(50), ApLComputerIP nvarchar(50), ApLCountRun int, ApLVersion nvarchar(50)");
            AppLog.WriteAppLog(new AppLogParams(Cs, 9000, "Test", ApplicationType.Application));
            AppLog.WriteAppLog(new AppLogParams(Cs, 9000, "Test", ApplicationType.Application));
            AppLog.WriteAppLog(new AppLogParams(Cs, 9001, "Dienst", ApplicationType.Service));
            AppLog.WriteAppLog(new AppLogParams(Cs, 9001, "Dienst", ApplicationType.Service)); // a service counts once a day

            Assert.Equal(2, Db.Scalar<int>("SELECT ApLCountRun FROM AppLog WHERE ApLAppName = 'Test'"));
            Assert.Equal(1, Db.Scalar<int>("SELECT ApLCountRun FROM AppLog WHERE ApLAppName = 'Dienst'"));
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM AppLog WHERE ApLVersion IS NOT NULL"));
        }

        [Fact]
        public void GetNextNumber_HandsOutFreeRangesPerCondition()
        {
            Db.SystemCounter();
            Db.Table("Staff", "StafCompId int, StafStaffID int", false);
            Db.Exec("INSERT INTO Staff VALUES (1, 4), (1, 9), (2, 20)");

            var first = GetNextNumbers.GetNextNumber(new GetNextNumberParams(Cs, "Staff", "StafStaffID", null, 5));
            var second = GetNextNumbers.GetNextNumber(new GetNextNumberParams(Cs, "Staff", "StafStaffID"));
            Assert.Equal((21, 25), (first.Minimum, first.Maximum));
            Assert.Equal((26, 26), (second.Minimum, second.Maximum));

            var company1 = GetNextNumbers.GetNextNumber(new GetNextNumberParams(Cs, "Staff", "StafStaffID", new[] { new Condition("StafCompId", 1) }));
            Assert.Equal(10, company1.Minimum);
            var twoConditions = new[] { new Condition("StafStaffID", 20), new Condition("StafCompId", 2) };
            Assert.Equal(21, GetNextNumbers.GetNextNumber(new GetNextNumberParams(Cs, "Staff", "StafStaffID", twoConditions)).Minimum);
            Assert.Equal("stafcompid=2;stafstaffid=20", Db.Scalar<string>("SELECT SyCoNCondition FROM SystemCounter WHERE SyCoNCondition <> ''"));

            Assert.Throws<Exception>(() => GetNextNumbers.GetNextNumber(new GetNextNumberParams(Cs, "MainProcess", "MaPrProcessId")));
        }

        [Fact]
        public void ConvertValue2Sql_WritesLiterals()
        {
            Assert.Equal("'O''Neil'", "O'Neil".GetConvertValue2Sql());
            Assert.Equal("CONVERT(DATETIME,'1753-01-01',20)", new DateTime(1600, 3, 1).GetConvertValue2Sql());
            Assert.Equal("CONVERT(DATETIME,'2024-05-06 07:08:09',20)", new DateTime(2024, 5, 6, 7, 8, 9).GetConvertValue2Sql());
            Assert.Equal("2.5", ConvertValue2Sql.GetConvertValue2Sql(2.5));
            Assert.Equal("1", true.GetConvertValue2Sql());
            Assert.Equal("1", ApplicationType.Service.GetConvertValue2Sql());
            Assert.Equal("NULL", DBNull.Value.GetConvertValue2Sql());
            Assert.Equal("", ConvertValue2Sql.GetConvertValue2Sql(null));
            Assert.Throws<Exception>(() => 5L.GetConvertValue2Sql());
            // the literals are read back unchanged by the server
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), Db.Scalar<DateTime>("SELECT " + new DateTime(2024, 5, 6, 7, 8, 9).GetConvertValue2Sql()));
            Assert.Equal("O'Neil", Db.Scalar<string>("SELECT " + "O'Neil".GetConvertValue2Sql()));
        }

        [Fact]
        public void ConnectionStrings_AreReducedToAdoKeys_AlsoFromTheRegistry()
        {
            Assert.Equal("Data Source=srv;Initial Catalog=vcs;User ID=sa;Password=a=b",
                AdoConnectionStringFunctions.ConvertToAdoConnectionString("Data Source=srv;Initial Catalog=vcs;Pooling=false;User ID=sa;Password=a=b;"));
            Assert.Throws<ArgumentException>(() => AdoConnectionStringFunctions.ConvertToAdoConnectionString("Data Source=srv"));

            const string keyName = @"Software\SYRATO\SYRATO DBConnect\App";
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(keyName + "77001"))
                    key.SetValue("ConnectStringADO", "Provider=SQLOLEDB;Data Source=srv;Initial Catalog=vcs");
                using (var key = Registry.CurrentUser.CreateSubKey(keyName + "77002"))
                    key.SetValue("ConnectStringADO", ">!§$%&SYRATO<" + Encode("Provider=SQLOLEDB;Server=srv2;Database=vcs2"));

                Assert.Equal("Data Source=srv;Initial Catalog=vcs", ReadConnectionStringFromRegistry.GetConnectionStringFromApplicationId(77001));
                Assert.Equal("Server=srv2;Database=vcs2", ReadConnectionStringFromRegistry.GetConnectionStringFromApplicationId(77002));
                Assert.Null(ReadConnectionStringFromRegistry.GetConnectionStringFromApplicationId(77003));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyName + "77001", false);
                Registry.CurrentUser.DeleteSubKeyTree(keyName + "77002", false);
            }
        }

        /// <summary>Test data in the form the legacy DBConnect tool stores: per character two base-27 digits of (code + position).</summary>
        private static string Encode(string text)
        {
            const string digits = "0ACDEFGHKL123456789PRSTUWXYZ";
            return string.Concat(text.Select((c, i) => { int v = c + i + 1; return $"{digits[v / 27]}{digits[v % 27]}"; }));
        }
    }
}
