using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;

namespace SqlServer.Tests
{
    // Goes through Mono's System.Data.SqlClient and EF6's SQL Server provider, as the SELLEZO code does.
    public class StandInTests
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("SQLSTANDIN_PORT") ?? "1433";

        internal static string Cs(string db) => "Server=127.0.0.1," + Port + ";Database=" + db + ";User Id=sa;Password=sellezo;Connect Timeout=10";

        private static SqlConnection Open(string db = "master")
        {
            var c = new SqlConnection(Cs(db));
            c.Open();
            return c;
        }

        private static object Scalar(SqlConnection c, string sql, params (string, object)[] ps)
        {
            using (var cmd = new SqlCommand(sql, c))
            {
                foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v);
                return cmd.ExecuteScalar();
            }
        }

        private static void Exec(SqlConnection c, string sql, SqlTransaction tx = null)
        {
            using (var cmd = new SqlCommand(sql, c, tx)) cmd.ExecuteNonQuery();
        }

        private static string NewDatabase(string prefix)
        {
            var name = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var c = Open()) Exec(c, "CREATE DATABASE [" + name + "]");
            return name;
        }

        [Fact]
        public void Login_batch_and_system_queries_answer_like_sql_server()
        {
            using (var c = Open())
            {
                Assert.StartsWith("13.", c.ServerVersion);
                Assert.Equal("master", Scalar(c, "SELECT DB_NAME()"));
                Assert.Contains("Microsoft SQL Server", (string)Scalar(c, "SELECT @@VERSION;"));
                Assert.Equal("13.0.4001.0", Scalar(c, "SELECT SERVERPROPERTY('productversion') AS ProductVersion"));
                Assert.Equal(1, Scalar(c, "select IS_SRVROLEMEMBER('sysadmin')"));
                Assert.Equal(1, Scalar(c, "SELECT count(*) FROM sys.databases where [name] = @database", ("@database", "MSDB")));
            }
        }

        [Fact]
        public void Typed_parameters_round_trip_and_names_are_case_insensitive()
        {
            var db = NewDatabase("Types");
            using (var c = Open(db))
            {
                Exec(c, "CREATE TABLE [dbo].[AllTypes] ([Id] [int] NOT NULL IDENTITY, [Big] bigint, [Flag] bit, [Name] nvarchar(50), [Code] varchar(10), " +
                        "[Guid] uniqueidentifier, [Dt] datetime, [Dt2] datetime2, [Amount] decimal(18, 2), [Blob] varbinary(max), [Score] float, " +
                        "CONSTRAINT [PK_dbo.AllTypes] PRIMARY KEY ([Id]))");
                var g = Guid.NewGuid();
                var when = new DateTime(2021, 3, 4, 5, 6, 7, 123);
                using (var cmd = new SqlCommand("INSERT AllTypes (Big, Flag, Name, Code, Guid, Dt, Dt2, Amount, Blob, Score) VALUES (@big, @flag, @name, @code, @guid, @dt, @dt2, @amount, @blob, @score)", c))
                {
                    cmd.Parameters.Add("@big", SqlDbType.BigInt).Value = 1L << 40;
                    cmd.Parameters.Add("@flag", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value = "Müller";
                    cmd.Parameters.Add("@code", SqlDbType.VarChar, 10).Value = DBNull.Value;
                    cmd.Parameters.Add("@guid", SqlDbType.UniqueIdentifier).Value = g;
                    cmd.Parameters.Add("@dt", SqlDbType.DateTime).Value = when;
                    cmd.Parameters.Add("@dt2", SqlDbType.DateTime2).Value = when;
                    cmd.Parameters.Add("@amount", SqlDbType.Decimal).Value = -1234.56m;
                    cmd.Parameters.Add("@blob", SqlDbType.VarBinary, -1).Value = new byte[] { 1, 2, 255 };
                    cmd.Parameters.Add("@score", SqlDbType.Float).Value = 0.25;
                    Assert.Equal(1, cmd.ExecuteNonQuery());
                }
                Assert.Equal(1m, Scalar(c, "SELECT SCOPE_IDENTITY()"));
                using (var cmd = new SqlCommand("SELECT TOP 1 id, BIG, flag, name, code, guid, dt, dt2, amount, blob, score FROM [dbo].[alltypes] WHERE Name = @n AND Flag = 1", c))
                {
                    cmd.Parameters.AddWithValue("@N", "MÜLLER");
                    using (var r = cmd.ExecuteReader())
                    {
                        Assert.True(r.Read());
                        Assert.Equal("Id", r.GetName(0));
                        Assert.Equal(1, r.GetInt32(0));
                        Assert.Equal(1L << 40, r.GetInt64(1));
                        Assert.True(r.GetBoolean(2));
                        Assert.Equal("Müller", r.GetString(3));
                        Assert.True(r.IsDBNull(4));
                        Assert.Equal(g, r.GetGuid(5));
                        Assert.Equal(when, r.GetDateTime(6));
                        Assert.Equal(when, r.GetDateTime(7));
                        Assert.Equal(-1234.56m, r.GetDecimal(8));
                        Assert.Equal(new byte[] { 1, 2, 255 }, (byte[])r[9]);
                        Assert.Equal(0.25, r.GetDouble(10));
                        Assert.False(r.Read());
                    }
                }
                Assert.Equal(1, Scalar(c, "SELECT COL_LENGTH('AllTypes', 'Flag')"));
                Assert.Equal(DBNull.Value, Scalar(c, "SELECT COL_LENGTH('AllTypes', 'Missing')"));
            }
        }

        [Fact]
        public void Rolled_back_transaction_leaves_nothing_and_errors_reach_SqlException()
        {
            var db = NewDatabase("Tx");
            using (var c = Open(db))
            {
                Exec(c, "CREATE TABLE Item (Id int NOT NULL PRIMARY KEY, Name nvarchar(20))");
                using (var tx = c.BeginTransaction())
                {
                    Exec(c, "INSERT INTO Item (Id, Name) VALUES (1, 'a')", tx);
                    var dup = Assert.Throws<SqlException>(() => Exec(c, "INSERT INTO Item (Id, Name) VALUES (1, 'b')", tx));
                    Assert.Equal(2627, dup.Number);
                    Exec(c, "INSERT INTO Item (Id, Name) VALUES (2, 'c')", tx);
                    using (var cmd = new SqlCommand("SELECT COUNT(*) FROM Item", c, tx)) Assert.Equal(2, cmd.ExecuteScalar());
                    tx.Rollback();
                }
                Assert.Equal(0, Scalar(c, "SELECT COUNT(*) FROM Item"));
                using (var tx = c.BeginTransaction())
                {
                    Exec(c, "INSERT INTO Item (Id, Name) VALUES (3, 'd')", tx);
                    tx.Commit();
                }
                Assert.Equal(1, Scalar(c, "SELECT COUNT(*) FROM Item"));
                var missing = Assert.Throws<SqlException>(() => Scalar(c, "SELECT Id FROM NoSuchTable"));
                Assert.Equal(208, missing.Number);
                Assert.Contains("Invalid object name 'NoSuchTable'", missing.Message);
                var proc = Assert.Throws<SqlException>(() => Exec(c, "EXEC dbo.usp_AdaptiveIndexDefrag @dbScope = 'x'"));
                Assert.Equal(2812, proc.Number);
            }
        }

        [Fact]
        public void Databases_stand_side_by_side_and_a_statement_reaches_the_one_it_names()
        {
            var a = NewDatabase("SideA");
            var b = NewDatabase("SideB");
            using (var ca = Open(a))
            using (var cb = Open(b))
            {
                Exec(ca, "CREATE TABLE AppLog (ApLComputerName nvarchar(50))");
                Exec(ca, "INSERT AppLog VALUES (N'PC1')");
                Assert.Throws<SqlException>(() => Scalar(cb, "SELECT COUNT(*) FROM AppLog"));
                Assert.Equal(1, Scalar(cb, "SELECT COUNT(*) FROM [" + a + "].[dbo].[AppLog]"));
                Exec(cb, "USE [" + a + "]");
                Assert.Equal(a, cb.Database);
                Assert.Equal("PC1", Scalar(cb, "SELECT TOP(1) ApLComputerName FROM [dbo].[AppLog]"));
                Assert.Equal(b, Scalar(ca, "SELECT name FROM sys.databases WHERE name = @n", ("@n", b.ToUpperInvariant())));
            }
        }

        [Fact]
        public void Backup_writes_the_file_and_msdb_history_and_dbcc_dates_are_read_back()
        {
            var db = NewDatabase("Bak");
            var path = Path.Combine(Path.GetTempPath(), db + ".bak");
            using (var c = Open(db))
            {
                using (var cmd = new SqlCommand("BACKUP DATABASE @databaseName TO DISK = @path WITH COPY_ONLY", c))
                {
                    cmd.Parameters.AddWithValue("@databaseName", db);
                    cmd.Parameters.AddWithValue("@path", path);
                    Assert.Equal(-1, cmd.ExecuteNonQuery());
                }
                Assert.True(File.Exists(path));
                var last = Scalar(c, "SELECT MAX(backup_finish_date) FROM msdb.dbo.backupset WHERE database_name = @databaseName", ("@databaseName", db));
                Assert.InRange((DateTime)last, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));
                using (var cmd = new SqlCommand("dbcc checkdb (@databaseName)", c))
                {
                    cmd.Parameters.AddWithValue("@databaseName", db);
                    cmd.ExecuteNonQuery();
                }
                var lastDbcc = Scalar(c, "CREATE TABLE #DBCCs(\nID INT IDENTITY(1, 1)\nPRIMARY KEY ,\nParentObject VARCHAR(255) ,\nObject VARCHAR(255) ,\nField VARCHAR(255) ,\nValue VARCHAR(255) )\n" +
                                         "INSERT #DBCCs\n(ParentObject,\nObject,\nField,\nValue)\nEXEC ('DBCC DBInfo() With TableResults, NO_INFOMSGS');\n" +
                                         "SELECT Value as [Last DBCC] from #DBCCs\nWHERE Field = 'dbi_dbccLastKnownGood'\nDrop TABLE #DBCCs");
                Assert.Equal(DateTime.Today, DateTime.Parse((string)lastDbcc).Date);
                var dir = Path.Combine(Path.GetTempPath(), db);
                using (var cmd = new SqlCommand("DatabaseBackup", c) { CommandType = CommandType.StoredProcedure })
                {
                    cmd.Parameters.AddWithValue("@Databases", db);
                    cmd.Parameters.AddWithValue("@Directory", dir);
                    cmd.Parameters.AddWithValue("@BackupType", "LOG");
                    cmd.Parameters.AddWithValue("@ChangeBackupType", "Y");
                    cmd.ExecuteNonQuery();
                }
                Assert.Single(Directory.GetFiles(dir, "*_FULL_*.bak", SearchOption.AllDirectories));
                Exec(c, "ALTER DATABASE [" + db + "] SET RECOVERY SIMPLE;");
                Assert.Equal(3, Scalar(c, "SELECT recovery_model as RecoveryModel FROM sys.databases where [name] = @database", ("@database", db)));
            }
        }

        [Fact]
        public void Ef6_code_first_creates_its_database_and_runs_linq()
        {
            var name = "EfTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Database.SetInitializer(new CreateDatabaseIfNotExists<ShopContext>());
            using (var db = new ShopContext(Cs(name)))
            {
                var shop = new Shop { Name = "Laden", Opened = DateTime.Now.AddDays(-10), Active = true, Turnover = 99.95m };
                shop.Orders.Add(new Order { Title = "b" });
                shop.Orders.Add(new Order { Title = "a" });
                db.Shops.Add(shop);
                db.Shops.Add(new Shop { Name = "Kiosk", Opened = DateTime.Now });
                db.SaveChanges();
                Assert.NotEqual(Guid.Empty, shop.Orders[0].Id);
            }
            using (var db = new ShopContext(Cs(name)))
            {
                Assert.Equal(2, db.Shops.Count());
                Assert.True(db.Orders.Any(o => o.Title == "A"));
                var page = (from o in db.Orders join s in db.Shops on o.ShopId equals s.Id where s.Name.Contains("ade") orderby o.Title select o.Title).Skip(1).Take(5).ToList();
                Assert.Equal(new[] { "b" }, page);
                var withOrders = db.Shops.Include(s => s.Orders).OrderBy(s => s.Id).ToList();
                Assert.Equal(2, withOrders[0].Orders.Count);
                var counts = db.Orders.GroupBy(o => o.ShopId).Select(g => new { g.Key, N = g.Count() }).ToList();
                Assert.Equal(2, counts.Single().N);
                Assert.Equal(new[] { "LADEN" }, db.Shops.Where(s => DbFunctions.DiffDays(s.Opened, DateTime.Now) > 5).Select(s => s.Name.ToUpper()).ToList());
                var kiosk = db.Shops.Single(s => s.Name == "kiosk");
                kiosk.Name = "Kiosk 2";
                db.SaveChanges();
                db.Shops.Remove(db.Shops.Single(s => s.Name == "Laden"));
                db.SaveChanges();
                Assert.Equal(new[] { "Kiosk 2" }, db.Shops.Select(s => s.Name).ToArray());
                Assert.Equal(0, db.Orders.Count());
                Assert.Equal(name, db.Database.SqlQuery<string>("select Db_Name()").FirstOrDefault());
            }
        }
    }

    public class Shop
    {
        public int Id { get; set; }
        [MaxLength(50)] public string Name { get; set; }
        public DateTime Opened { get; set; }
        public bool Active { get; set; }
        public decimal Turnover { get; set; }
        public virtual List<Order> Orders { get; set; } = new List<Order>();
    }

    public class Order
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)] public Guid Id { get; set; }
        public string Title { get; set; }
        public int ShopId { get; set; }
        public virtual Shop Shop { get; set; }
    }

    public class ShopContext : DbContext
    {
        public ShopContext(string cs) : base(cs) { }
        public DbSet<Shop> Shops { get; set; }
        public DbSet<Order> Orders { get; set; }
        protected override void OnModelCreating(DbModelBuilder mb) => mb.HasDefaultSchema("sellezo");
    }
}
