using System;
using System.Data.SqlClient;
using Dapper;
using Xunit;

// All tests share one database and the tables the libraries name, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SqlLibraries.Tests
{
    /// <summary>
    /// The database behind the tests: the SQL Server stand-in that scripts/services.sh starts on 127.0.0.1:1433.
    /// The tables belong to the customer's SYRATO product; each test creates the few it needs.
    /// </summary>
    internal static class Db
    {
        public static readonly string ConnectionString =
            Environment.GetEnvironmentVariable("SELLEZO_SQL_TEST_CONNECTION")
            ?? "Data Source=127.0.0.1,1433;Initial Catalog=SqlLibrariesTests;User ID=sa;Password=Sellezo-Test-1;Connect Timeout=15";

        /// <summary>The tests' own database, so other test assemblies' tables of the same names stay apart.</summary>
        static Db()
        {
            var builder = new SqlConnectionStringBuilder(ConnectionString);
            var name = builder.InitialCatalog;
            builder.InitialCatalog = "master";
            using (var c = new SqlConnection(builder.ConnectionString))
                c.Execute($"IF DB_ID('{name}') IS NULL CREATE DATABASE [{name}]");
        }

        public static int Exec(string sql, object param = null)
        {
            using (var c = new SqlConnection(ConnectionString))
                return c.Execute(sql, param);
        }

        public static T Scalar<T>(string sql, object param = null)
        {
            using (var c = new SqlConnection(ConnectionString))
                return c.ExecuteScalar<T>(sql, param);
        }

        public static System.Collections.Generic.List<dynamic> Rows(string sql, object param = null)
        {
            using (var c = new SqlConnection(ConnectionString))
                return c.Query(sql, param).AsList();
        }

        public static dynamic Row(string sql, object param = null)
        {
            using (var c = new SqlConnection(ConnectionString))
                return c.QuerySingle(sql, param);
        }

        /// <summary>Creates the table anew; the columns every SYRATO table carries are added.</summary>
        public static void Table(string name, string columns, bool auditColumns = true)
        {
            Drop(name);
            Exec($"CREATE TABLE {name} ({columns}" +
                 (auditColumns ? ", CreateDate datetime NULL, CreateBy nvarchar(50) NULL, ChangeDate datetime NULL, ChangeBy nvarchar(50) NULL, RecordID int NULL" : "") + ")");
        }

        public static void Drop(string name)
        {
            try { Exec($"DROP TABLE {name}"); }
            catch (SqlException) { } // not there yet
        }

        public static void SystemCounter() =>
            Table("SystemCounter", "SyCoTableFieldName nvarchar(75) NOT NULL, SyCoCondition int NOT NULL, SyCoNCondition nvarchar(255) NOT NULL, SyCoFieldValue int NULL", false);
    }
}
