using System;
using System.Data.SqlClient;
using System.Linq;
using SYRATO.Licensing;
using Xunit;

namespace SqlLibraries.Tests
{
    /// <summary>
    /// SYRATO.Licensing, the legacy database licensing. No licence, installation or verify key is made here: the
    /// tables hold no valid key, so every request must be refused with the library's own codes.
    /// </summary>
    public class LicensingTests
    {
        private static readonly string Cs = Db.ConnectionString;

        /// <summary>The library's own encryption (Helper.Crypt) of what the SYRATO tables store encrypted.</summary>
        private static string Crypt(string text) =>
            (string)typeof(DbLicenseFunctions).Assembly.GetType("SYRATO.Licensing.Helper").GetMethod("Crypt").Invoke(null, new object[] { text });

        /// <summary>The licence tables; the licence database is this one, under a name of its own so the key cache starts empty.</summary>
        private static void CreateTables(string cacheName, bool linkLicenseDb = true)
        {
            const string audit = "ChangeBy nvarchar(50), ChangeDate datetime, CreateBy nvarchar(50), CreateDate datetime";
            Db.Table("SYRATOSystem_DBLicConnection", "Connection nvarchar(max)", false);
            Db.Table("SYRATOSystem_Licenses", audit + ", Id uniqueidentifier, LicenseId int, LicenseKey nvarchar(255)", false);
            Db.Table("SYRATOSystem_LicenseOverview", audit + ", Id uniqueidentifier, InUseBy nvarchar(255), InUseByApp nvarchar(255), LicenseID int, " +
                                                     "TimeStamp datetime, UsedFrom uniqueidentifier, UsedFromHost nvarchar(100), UsedLicense uniqueidentifier", false);
            Db.Table("SYRATOSystem_LicenseSubscriber", "Id uniqueidentifier, Connect nvarchar(max)", false);
            Db.Table("SYRATOSystem_LicenseUsers", "Id uniqueidentifier, SYRATOUserName nvarchar(255)", false);
            Db.Table("SYRATOSystem_License2User", "Id uniqueidentifier, FromTable uniqueidentifier, ToTable uniqueidentifier", false);
            Db.Table("SYRATOSystem_LicenseRestriction", "Id uniqueidentifier, LicenseID int, Restricted bit, Exclusive bit", false);
            Db.Table("ApplicationParameters", "ApPaApplicationID int, ApPaParameterID int, ApPaTextValue nvarchar(255), ApPaNumericValue float, ApPaDateValue datetime");
            if (linkLicenseDb)
                Db.Exec("INSERT INTO SYRATOSystem_DBLicConnection (Connection) VALUES (@c)", new { c = Crypt(Cs + ";Application Name=" + cacheName) });
        }

        private static void InsertKey(int licenseId, string key) =>
            Db.Exec("INSERT INTO SYRATOSystem_Licenses VALUES ('Test', GetDate(), 'Test', GetDate(), @id, @licenseId, @key)", new { id = Guid.NewGuid(), licenseId, key });

        [Fact]
        public void LogOn_OnTablesWithoutKeys_RefusesAndPurgesStaleSeats()
        {
            CreateTables("lic-empty");
            Db.Exec("INSERT INTO SYRATOSystem_LicenseOverview (Id, InUseBy, LicenseID, TimeStamp, UsedFrom, UsedFromHost) VALUES " +
                    "(@a, 'ALT', 8, @old, @a, '10.0.0.9:1'), (@b, 'AKTIV', 8, @now, @b, '10.0.0.8:1')",
                new { a = Guid.NewGuid(), b = Guid.NewGuid(), old = DateTime.Now.AddMinutes(-2), now = DateTime.Now });

            using (var licensing = new DbLicenseFunctions(Cs, "Meier", "10.0.0.5", "Test"))
            {
                Assert.True(licensing.IsLogon);
                Assert.Equal(LicenseGetState.LicenseUnknown, licensing.User_GetLizenz(7));
                Assert.False(licensing.User_LicenseAvailable(7));
                Assert.Equal(0, licensing.User_GetRemainingDays(7));
                Assert.Equal(0, licensing.User_GetRemainingVolume(7));
                Assert.Empty(licensing.GetActiveLicenses(DateTime.MinValue));
            }
            // seats whose heartbeat stopped more than 30 s ago are given free, live ones stay
            Assert.Equal("AKTIV", Db.Scalar<string>("SELECT InUseBy FROM SYRATOSystem_LicenseOverview"));
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM SYRATOSystem_Licenses"));
        }

        [Fact]
        public void TamperedLicenseTable_FailsItsVerifyKey()
        {
            CreateTables("lic-tampered");
            InsertKey(7, "KDRAHL7PCTB" + "CDEFGHKLACDEFGHKLACDEF");
            InsertKey(-1, "manipuliert");
            Db.Exec("INSERT INTO ApplicationParameters (ApPaApplicationID, ApPaParameterID, ApPaTextValue, ApPaNumericValue, ApPaDateValue, CreateDate) " +
                    "VALUES (35000, 1, 'ACDEFGHKL12BACDEFGHKL123', 7, GetDate(), GetDate())");

            using (var licensing = new DbLicenseFunctions(Cs, "Meier", "10.0.0.5", "Test"))
            {
                Assert.True(licensing.IsLogon);
                Assert.Equal(LicenseGetState.VerifyKeyInvalid, licensing.User_GetLizenz(7));
                Assert.False(licensing.LicenseAvailable(7));
                Assert.Equal(0, licensing.User_GetRemainingVolume(7));
                Assert.Empty(licensing.GetActiveLicenses(DateTime.MinValue));
            }
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM SYRATOSystem_LicenseOverview"));
        }

        [Fact]
        public void UserRestrictions_DecideBeforeTheKeys_AndUsersAreListed()
        {
            CreateTables("lic-users");
            Guid restriction = Guid.NewGuid(), meier = Guid.NewGuid();
            Db.Exec("INSERT INTO SYRATOSystem_LicenseUsers VALUES (@meier, @name), (@other, '')", new { meier, name = Crypt("MEIER"), other = Guid.NewGuid() });
            Db.Exec("INSERT INTO SYRATOSystem_LicenseRestriction VALUES (@restriction, 7, 1, 1)", new { restriction });

            using (var huber = new DbLicenseFunctions(Cs, "Huber", "10.0.0.6", "Test"))
            using (var meierSession = new DbLicenseFunctions(Cs, "meier", "10.0.0.5", "Test"))
            {
                Assert.Equal(LicenseGetState.UserNotAllowed, huber.User_GetLizenz(7)); // exclusive: only listed users
                Assert.Equal(LicenseGetState.UserNotAllowed, meierSession.User_GetLizenz(7));
                Db.Exec("INSERT INTO SYRATOSystem_License2User VALUES (@id, @restriction, @meier)", new { id = Guid.NewGuid(), restriction, meier });
                Assert.Equal(LicenseGetState.LicenseUnknown, meierSession.User_GetLizenz(7));

                Db.Exec("UPDATE SYRATOSystem_LicenseRestriction SET Exclusive = 0"); // not exclusive: listed users are blocked
                using (var meierAgain = new DbLicenseFunctions(Cs, "MEIER", "10.0.0.5", "Test"))
                    Assert.Equal(LicenseGetState.UserNotAllowed, meierAgain.User_GetLizenz(7));
                Assert.Equal(LicenseGetState.LicenseUnknown, huber.User_GetLizenz(7));
                Assert.Equal(new[] { Crypt("MEIER") }, huber.GetUsers());
            }
        }

        [Fact]
        public void WithoutLicenseDatabase_TheUserIsNotLoggedOn()
        {
            CreateTables("lic-none", linkLicenseDb: false);

            using (var licensing = new DbLicenseFunctions(Cs, "Meier", "10.0.0.5", "Test"))
            {
                Assert.False(licensing.IsLogon);
                Assert.Equal(LicenseGetState.UserNotLoggedIn, licensing.User_GetLizenz(7));
                Assert.False(licensing.LicenseAvailable(7));
                Assert.Equal(0, licensing.User_GetRemainingVolume(7));
            }
        }

        [Fact]
        public void AddLicenses_WithoutInstallationKey_AreRefused()
        {
            CreateTables("lic-add");
            var add = new DbAddLicenseFunctions();

            Assert.Equal(string.Empty, add.Get_InstallationKey(Cs));
            var result = add.Add_Licenses(Cs, "ACDEFGHKL12ACDEFGHKL123\rKDRAHL7PCTCDEFGHKLACDEF");
            Assert.Equal(0, result.AddedLicenses);
            Assert.Equal(new[] { "ACDEFGHKL12ACDEFGHKL123 -> -3 -> Ungültiger InstallationKey", "KDRAHL7PCTCDEFGHKLACDEF -> -3 -> Ungültiger InstallationKey" },
                result.InvalidLicenses);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM SYRATOSystem_Licenses"));

            // with a connection that is not open every licence is refused as "not logged on"
            result = add.Add_Licenses(new SqlConnection(Cs), "ACDEF\rGHKL\r");
            Assert.Equal(new[] { "ACDEF -> -11 -> Nicht an der Datenbank angemeldet", "GHKL -> -11 -> Nicht an der Datenbank angemeldet" }, result.InvalidLicenses);

            // the installation key comes from the file the subscriber row points to; this one holds no valid key
            var keyFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(keyFile, "ACDEFGHKL12\r\nSonstiges");
            Db.Exec("INSERT INTO SYRATOSystem_LicenseSubscriber VALUES ('53911cc5-c2ef-414a-be32-4f065c7c5bbc', @path)", new { path = Crypt(keyFile) });
            Assert.Equal("ACDEFGHKL12", add.Get_InstallationKey(Cs));
            Assert.Equal("ACDEF -> -3 -> Ungültiger InstallationKey", add.Add_Licenses(Cs, "ACDEF").InvalidLicenses.Single());
            System.IO.File.Delete(keyFile);
        }
    }
}
