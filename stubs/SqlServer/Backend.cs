// SQL Server stand-in: the PostgreSQL side. Each SQL Server database is a PostgreSQL database of the lower-cased
// name (its own spelling, recovery model and last DBCC date are kept in the database comment "Name|MODEL|date").
// Every database gets the schemas dbo and sys, citext, and the helper functions, operators and sys views that
// the translated statements use; msdb also gets backupset, backupmediaset and backupmediafamily.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Npgsql;

namespace SqlServerStandIn
{
    internal static class Backend
    {
        public const string Version =
            "Microsoft SQL Server 2016 (SP1) (KB3182545) - 13.0.4001.0 (X64) \n\tOct 28 2016 18:17:30 \n\tCopyright (c) Microsoft Corporation\n\tDeveloper Edition (64-bit) on PostgreSQL (SELLEZO stand-in)\n";

        public static string ServerName = Environment.MachineName.ToUpperInvariant();
        public static string BackupDirectory;
        private static NpgsqlConnectionStringBuilder _base;
        private static readonly ConcurrentDictionary<string, bool> Ready = new ConcurrentDictionary<string, bool>();
        private static readonly object SetupLock = new object();
        private static readonly object LogLock = new object();
        private static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") == "1";

        public static void Init(string pg)
        {
            _base = new NpgsqlConnectionStringBuilder(pg) { SearchPath = "dbo,public", Pooling = true, MaxPoolSize = 200, IncludeErrorDetail = true };
            BackupDirectory = Environment.GetEnvironmentVariable("SQLSTANDIN_BACKUPDIR") ?? Path.Combine(Path.GetTempPath(), "sqlserver-standin", "Backup");
            Directory.CreateDirectory(BackupDirectory);
            foreach (var db in new[] { "master", "msdb" })
                if (!DatabaseExists(db)) CreateDatabase(db);
            using (var c = Open("msdb"))
                Run(c, MsdbSql);
        }

        public static object ServerProperty(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "machinename": case "servername": case "computernamephysicalnetbios": return ServerName;
                case "instancename": return null;
                case "productversion": return "13.0.4001.0";
                case "productlevel": return "SP1";
                case "productmajorversion": return "13";
                case "edition": return "Developer Edition (64-bit)";
                case "engineedition": return 3;
                case "editionid": return 1493152144;
                case "collation": return "Latin1_General_CI_AS";
                case "isclustered": case "isintegratedsecurityonly": case "ishadrenabled": case "issingleuser": return 0;
                case "isfulltextinstalled": return 0;
                case "processid": return Environment.ProcessId;
                default: return null;
            }
        }

        public static void Log(string s)
        {
            lock (LogLock) Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + s);
        }

        public static void TraceSql(string s)
        {
            if (Trace) Log(s);
        }

        public static string PgName(string db)
        {
            var l = db.ToLowerInvariant();
            return l.Length <= 63 ? l : l.Substring(0, 63);
        }

        // A path the code names for the database server's disk; Windows drive paths are kept below the backup root.
        public static string LocalPath(string path)
        {
            if (path.Length >= 2 && path[1] == ':')
            {
                // A Windows drive is a folder below the backup root's parent; its directories exist as on the server's disk.
                var local = Path.Combine(Path.GetDirectoryName(BackupDirectory) ?? "/tmp", path.Substring(0, 1) + "/" + path.Substring(2).Replace('\\', '/').TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(local) ?? "/tmp");
                return local;
            }
            // A file name without a folder lies in the instance's default backup directory, as on SQL Server.
            if (!path.Contains('\\') && !path.Contains('/')) return Path.Combine(BackupDirectory, path);
            return path.Replace('\\', '/');
        }

        private static NpgsqlConnection Admin()
        {
            var b = new NpgsqlConnectionStringBuilder(_base.ConnectionString) { Database = "postgres", Pooling = false };
            var c = new NpgsqlConnection(b.ConnectionString);
            c.Open();
            return c;
        }

        public static void Run(NpgsqlConnection c, string sql)
        {
            using var cmd = new NpgsqlCommand(sql, c);
            cmd.ExecuteNonQuery();
        }

        public static bool DatabaseExists(string db)
        {
            using var c = Admin();
            using var cmd = new NpgsqlCommand("SELECT count(*) FROM pg_database WHERE datname = @n", c);
            cmd.Parameters.AddWithValue("n", PgName(db));
            return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
        }

        public static void CreateDatabase(string db)
        {
            using var c = Admin();
            try
            {
                Run(c, "CREATE DATABASE \"" + PgName(db).Replace("\"", "\"\"") + "\" TEMPLATE template0 ENCODING 'UTF8' LC_COLLATE 'C.UTF-8' LC_CTYPE 'C.UTF-8'");
            }
            catch (PostgresException e) when (e.SqlState == "42P04" || e.SqlState == "23505")
            {
                throw new SqlError(1801, "Database '" + db + "' already exists. Choose a different database name.");
            }
            SetComment(c, db, db, "FULL", "");
        }

        public static void DropDatabase(string db)
        {
            if (!DatabaseExists(db))
                throw new SqlError(3701, "Cannot drop the database '" + db + "', because it does not exist or you do not have permission.", 11);
            NpgsqlConnection.ClearAllPools();
            using var c = Admin();
            Run(c, "DROP DATABASE \"" + PgName(db).Replace("\"", "\"\"") + "\" WITH (FORCE)");
            Ready.TryRemove(PgName(db), out _);
        }

        // Comment "Name|RECOVERY|LastKnownGood" of a database; empty parts keep their value.
        public static string[] GetComment(string db)
        {
            using var c = Admin();
            using var cmd = new NpgsqlCommand("SELECT coalesce(shobj_description(oid, 'pg_database'), '') FROM pg_database WHERE datname = @n", c);
            cmd.Parameters.AddWithValue("n", PgName(db));
            var parts = ((string)cmd.ExecuteScalar() ?? "").Split('|');
            var res = new[] { db, "SIMPLE", "" };
            for (var i = 0; i < parts.Length && i < 3; i++) if (parts[i] != "") res[i] = parts[i];
            return res;
        }

        public static void SetComment(string db, string name, string model, string lastGood)
        {
            using var c = Admin();
            SetComment(c, db, name, model, lastGood);
        }

        private static void SetComment(NpgsqlConnection c, string db, string name, string model, string lastGood)
        {
            var old = new[] { db, "SIMPLE", "" };
            using (var cmd = new NpgsqlCommand("SELECT coalesce(shobj_description(oid, 'pg_database'), '') FROM pg_database WHERE datname = @n", c))
            {
                cmd.Parameters.AddWithValue("n", PgName(db));
                var parts = ((string)cmd.ExecuteScalar() ?? "").Split('|');
                for (var i = 0; i < parts.Length && i < 3; i++) if (parts[i] != "") old[i] = parts[i];
            }
            var text = (name ?? old[0]) + "|" + (model ?? old[1]) + "|" + (lastGood ?? old[2]);
            Run(c, "COMMENT ON DATABASE \"" + PgName(db).Replace("\"", "\"\"") + "\" IS '" + text.Replace("'", "''") + "'");
        }

        public static NpgsqlConnection Open(string db)
        {
            var b = new NpgsqlConnectionStringBuilder(_base.ConnectionString) { Database = PgName(db) };
            var c = new NpgsqlConnection(b.ConnectionString);
            c.Open();
            if (!Ready.ContainsKey(PgName(db)))
            {
                lock (SetupLock)
                {
                    if (!Ready.ContainsKey(PgName(db)))
                    {
                        Run(c, SetupSql.Replace("{SERVER}", ServerName.Replace("'", "''")));
                        c.ReloadTypes();
                        using (var cmd = new NpgsqlCommand("SELECT lname, name FROM public.tds_names", c))
                        using (var r = cmd.ExecuteReader())
                            while (r.Read())
                                if (r.GetString(0).Contains('.')) Names.RecordColumn(r.GetString(0).Substring(0, r.GetString(0).LastIndexOf('.')), r.GetString(1));
                                else Names.Record(r.GetString(1));
                        Ready[PgName(db)] = true;
                    }
                }
            }
            return c;
        }

        public static void SaveNames(NpgsqlConnection c, IEnumerable<(string, string)> names)
        {
            foreach (var (key, n) in names)
            {
                if (n.StartsWith("#") || n.StartsWith("@")) continue;
                using var cmd = new NpgsqlCommand("INSERT INTO public.tds_names VALUES (@l, @n) ON CONFLICT (lname) DO UPDATE SET name = excluded.name", c);
                cmd.Parameters.AddWithValue("l", key);
                cmd.Parameters.AddWithValue("n", n);
                cmd.ExecuteNonQuery();
            }
        }

        public static string PgDump
        {
            get
            {
                foreach (var d in Directory.Exists("/usr/lib/postgresql") ? Directory.GetDirectories("/usr/lib/postgresql") : new string[0])
                    if (File.Exists(Path.Combine(d, "bin", "pg_dump"))) return Path.Combine(d, "bin", "pg_dump");
                return "pg_dump";
            }
        }

        public static NpgsqlConnectionStringBuilder Base => _base;

        private const string MsdbSql = @"
CREATE TABLE IF NOT EXISTS dbo.backupmediaset (media_set_id serial PRIMARY KEY, media_family_count integer DEFAULT 1, name citext);
CREATE TABLE IF NOT EXISTS dbo.backupset (
  backup_set_id serial PRIMARY KEY, media_set_id integer, database_name citext, server_name citext, machine_name citext,
  name citext, description citext, user_name citext, type citext, backup_start_date timestamp(3), backup_finish_date timestamp(3),
  backup_size numeric(20,0), compressed_backup_size numeric(20,0), is_copy_only boolean DEFAULT false, recovery_model citext,
  database_creation_date timestamp(3), first_lsn numeric(25,0), last_lsn numeric(25,0), checkpoint_lsn numeric(25,0),
  database_backup_lsn numeric(25,0), is_snapshot boolean DEFAULT false, is_damaged boolean DEFAULT false);
CREATE TABLE IF NOT EXISTS dbo.backupmediafamily (
  media_set_id integer, family_sequence_number smallint DEFAULT 1, physical_device_name citext, logical_device_name citext,
  device_type smallint, physical_block_size integer DEFAULT 512, mirror smallint DEFAULT 0);
";

        private const string SetupSql = @"
SET check_function_bodies = off;
CREATE EXTENSION IF NOT EXISTS citext SCHEMA public;
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE SCHEMA IF NOT EXISTS sys;
UPDATE pg_catalog.pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype AND castcontext = 'e';
CREATE OR REPLACE FUNCTION dbo.getdate() RETURNS timestamp(3) LANGUAGE sql STABLE AS $$SELECT localtimestamp(3)$$;
CREATE OR REPLACE FUNCTION dbo.getutcdate() RETURNS timestamp(3) LANGUAGE sql STABLE AS $$SELECT (now() AT TIME ZONE 'utc')::timestamp(3)$$;
CREATE OR REPLACE FUNCTION dbo.sysdatetime() RETURNS timestamp LANGUAGE sql STABLE AS $$SELECT localtimestamp$$;
CREATE OR REPLACE FUNCTION dbo.sysutcdatetime() RETURNS timestamp LANGUAGE sql STABLE AS $$SELECT (now() AT TIME ZONE 'utc')::timestamp$$;
CREATE OR REPLACE FUNCTION dbo.sysdatetimeoffset() RETURNS timestamptz LANGUAGE sql STABLE AS $$SELECT now()$$;
CREATE OR REPLACE FUNCTION dbo.newid() RETURNS uuid LANGUAGE sql VOLATILE AS $$SELECT gen_random_uuid()$$;
CREATE OR REPLACE FUNCTION dbo.newsequentialid() RETURNS uuid LANGUAGE sql VOLATILE AS $$SELECT gen_random_uuid()$$;
CREATE OR REPLACE FUNCTION dbo.len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$SELECT length(rtrim($1, ' '))$$;
CREATE OR REPLACE FUNCTION dbo.datalength(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$SELECT length($1) * 2$$;
CREATE OR REPLACE FUNCTION dbo.datalength(bytea) RETURNS integer LANGUAGE sql IMMUTABLE AS $$SELECT octet_length($1)$$;
CREATE OR REPLACE FUNCTION dbo.charindex(text, text, integer DEFAULT 1) RETURNS integer LANGUAGE sql IMMUTABLE AS
 $$SELECT CASE WHEN position(lower($1) IN lower(substr($2, greatest($3, 1)))) = 0 THEN 0 ELSE position(lower($1) IN lower(substr($2, greatest($3, 1)))) + greatest($3, 1) - 1 END$$;
CREATE OR REPLACE FUNCTION dbo.replicate(text, integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT repeat($1, $2)$$;
CREATE OR REPLACE FUNCTION dbo.space(integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT repeat(' ', $1)$$;
CREATE OR REPLACE FUNCTION dbo.round(double precision, integer) RETURNS double precision LANGUAGE sql IMMUTABLE AS $$SELECT round($1::numeric, $2)::double precision$$;
CREATE OR REPLACE FUNCTION dbo.square(double precision) RETURNS double precision LANGUAGE sql IMMUTABLE AS $$SELECT $1 * $1$$;
CREATE OR REPLACE FUNCTION dbo.isnumeric(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$SELECT CASE WHEN $1 ~ '^\s*[-+]?([0-9]+\.?[0-9]*|\.[0-9]+)([eE][-+]?[0-9]+)?\s*$' THEN 1 ELSE 0 END$$;
CREATE OR REPLACE FUNCTION dbo.year(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$SELECT extract(year FROM $1)::integer$$;
CREATE OR REPLACE FUNCTION dbo.month(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$SELECT extract(month FROM $1)::integer$$;
CREATE OR REPLACE FUNCTION dbo.day(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$SELECT extract(day FROM $1)::integer$$;
CREATE OR REPLACE FUNCTION dbo.datefromparts(integer, integer, integer) RETURNS date LANGUAGE sql IMMUTABLE AS $$SELECT make_date($1, $2, $3)$$;
CREATE OR REPLACE FUNCTION dbo.datediff(text, timestamp, timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
SELECT (CASE lower($1)
  WHEN 'year' THEN extract(year FROM $3) - extract(year FROM $2)
  WHEN 'yy' THEN extract(year FROM $3) - extract(year FROM $2)
  WHEN 'yyyy' THEN extract(year FROM $3) - extract(year FROM $2)
  WHEN 'quarter' THEN (extract(year FROM $3) * 4 + extract(quarter FROM $3)) - (extract(year FROM $2) * 4 + extract(quarter FROM $2))
  WHEN 'month' THEN (extract(year FROM $3) * 12 + extract(month FROM $3)) - (extract(year FROM $2) * 12 + extract(month FROM $2))
  WHEN 'mm' THEN (extract(year FROM $3) * 12 + extract(month FROM $3)) - (extract(year FROM $2) * 12 + extract(month FROM $2))
  WHEN 'week' THEN (($3::date - extract(dow FROM $3)::integer) - ($2::date - extract(dow FROM $2)::integer)) / 7
  WHEN 'wk' THEN (($3::date - extract(dow FROM $3)::integer) - ($2::date - extract(dow FROM $2)::integer)) / 7
  WHEN 'hour' THEN (extract(epoch FROM date_trunc('hour', $3)) - extract(epoch FROM date_trunc('hour', $2))) / 3600
  WHEN 'hh' THEN (extract(epoch FROM date_trunc('hour', $3)) - extract(epoch FROM date_trunc('hour', $2))) / 3600
  WHEN 'minute' THEN (extract(epoch FROM date_trunc('minute', $3)) - extract(epoch FROM date_trunc('minute', $2))) / 60
  WHEN 'mi' THEN (extract(epoch FROM date_trunc('minute', $3)) - extract(epoch FROM date_trunc('minute', $2))) / 60
  WHEN 'second' THEN extract(epoch FROM date_trunc('second', $3)) - extract(epoch FROM date_trunc('second', $2))
  WHEN 'ss' THEN extract(epoch FROM date_trunc('second', $3)) - extract(epoch FROM date_trunc('second', $2))
  WHEN 'millisecond' THEN (extract(epoch FROM date_trunc('milliseconds', $3)) - extract(epoch FROM date_trunc('milliseconds', $2))) * 1000
  WHEN 'ms' THEN (extract(epoch FROM date_trunc('milliseconds', $3)) - extract(epoch FROM date_trunc('milliseconds', $2))) * 1000
  ELSE $3::date - $2::date END)::integer$$;
CREATE OR REPLACE FUNCTION dbo.dateadd(text, double precision, timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
SELECT $3 + trunc($2) * (CASE lower($1)
  WHEN 'year' THEN interval '1 year' WHEN 'yy' THEN interval '1 year' WHEN 'yyyy' THEN interval '1 year'
  WHEN 'quarter' THEN interval '3 months' WHEN 'month' THEN interval '1 month' WHEN 'mm' THEN interval '1 month'
  WHEN 'week' THEN interval '7 days' WHEN 'wk' THEN interval '7 days' WHEN 'hour' THEN interval '1 hour' WHEN 'hh' THEN interval '1 hour'
  WHEN 'minute' THEN interval '1 minute' WHEN 'mi' THEN interval '1 minute' WHEN 'second' THEN interval '1 second' WHEN 'ss' THEN interval '1 second'
  WHEN 'millisecond' THEN interval '1 millisecond' WHEN 'ms' THEN interval '1 millisecond' WHEN 'microsecond' THEN interval '1 microsecond'
  ELSE interval '1 day' END)$$;
CREATE OR REPLACE FUNCTION dbo.datepart(text, timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
SELECT (CASE lower($1)
  WHEN 'year' THEN extract(year FROM $2) WHEN 'yy' THEN extract(year FROM $2) WHEN 'yyyy' THEN extract(year FROM $2)
  WHEN 'quarter' THEN extract(quarter FROM $2) WHEN 'month' THEN extract(month FROM $2) WHEN 'mm' THEN extract(month FROM $2)
  WHEN 'dayofyear' THEN extract(doy FROM $2) WHEN 'dy' THEN extract(doy FROM $2) WHEN 'day' THEN extract(day FROM $2) WHEN 'dd' THEN extract(day FROM $2)
  WHEN 'week' THEN extract(week FROM $2) WHEN 'wk' THEN extract(week FROM $2) WHEN 'iso_week' THEN extract(week FROM $2)
  WHEN 'weekday' THEN extract(dow FROM $2) + 1 WHEN 'dw' THEN extract(dow FROM $2) + 1
  WHEN 'hour' THEN extract(hour FROM $2) WHEN 'hh' THEN extract(hour FROM $2) WHEN 'minute' THEN extract(minute FROM $2) WHEN 'mi' THEN extract(minute FROM $2)
  WHEN 'second' THEN floor(extract(second FROM $2)) WHEN 'ss' THEN floor(extract(second FROM $2))
  WHEN 'millisecond' THEN floor(extract(milliseconds FROM $2)) - floor(extract(second FROM $2)) * 1000
  ELSE NULL END)::integer$$;
CREATE OR REPLACE FUNCTION dbo.datename(text, timestamp) RETURNS citext LANGUAGE sql IMMUTABLE AS $$
SELECT (CASE lower($1) WHEN 'month' THEN trim(to_char($2, 'Month')) WHEN 'weekday' THEN trim(to_char($2, 'Day')) WHEN 'dw' THEN trim(to_char($2, 'Day'))
  ELSE dbo.datepart($1, $2)::text END)::citext$$;
CREATE OR REPLACE FUNCTION dbo.scope_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END$$;
CREATE OR REPLACE FUNCTION dbo.ident_current(text) RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$
DECLARE s text; v numeric; BEGIN
  SELECT pg_get_serial_sequence(c.oid::regclass::text, a.attname) INTO s FROM pg_class c JOIN pg_attribute a ON a.attrelid = c.oid
   WHERE c.oid = to_regclass(lower(replace(replace($1, '[', ''), ']', ''))) AND a.attidentity <> '' LIMIT 1;
  IF s IS NULL THEN RETURN NULL; END IF;
  EXECUTE 'SELECT last_value FROM ' || s INTO v; RETURN v; END$$;
CREATE TABLE IF NOT EXISTS public.tds_procs (name text PRIMARY KEY, params text, body text);
CREATE OR REPLACE FUNCTION dbo.tsql_object_name(text) RETURNS text LANGUAGE sql IMMUTABLE AS
 $$SELECT lower(ltrim(replace(replace(regexp_replace($1, '^[^.]+\.([^.]*\.[^.]+)$', '\1'), '[', ''), ']', ''), '.'))$$;
CREATE OR REPLACE FUNCTION dbo.object_id(text, text DEFAULT NULL) RETURNS integer LANGUAGE sql STABLE AS
 $$SELECT coalesce(to_regclass(dbo.tsql_object_name($1))::oid::integer,
   (SELECT -abs(hashtext(name)) FROM public.tds_procs WHERE name = regexp_replace(dbo.tsql_object_name($1), '^.*\.', '')))$$;
CREATE OR REPLACE FUNCTION dbo.quotename(text) RETURNS citext LANGUAGE sql IMMUTABLE AS $$SELECT ('[' || replace($1, ']', ']]') || ']')::citext$$;
CREATE OR REPLACE FUNCTION dbo.col_length(text, text) RETURNS integer LANGUAGE sql STABLE AS
 $$SELECT CASE WHEN a.attlen > 0 THEN a.attlen::integer ELSE -1 END FROM pg_attribute a
   WHERE a.attrelid = to_regclass(lower(replace(replace($1, '[', ''), ']', ''))) AND a.attname = lower($2) AND NOT a.attisdropped$$;
CREATE OR REPLACE FUNCTION dbo.db_id(text DEFAULT NULL) RETURNS integer LANGUAGE sql STABLE AS
 $$SELECT database_id FROM sys.databases WHERE pg_name = coalesce(lower($1), current_database())$$;
CREATE OR REPLACE FUNCTION dbo.db_name(integer DEFAULT NULL) RETURNS citext LANGUAGE sql STABLE AS
 $$SELECT name FROM sys.databases WHERE CASE WHEN $1 IS NULL THEN pg_name = current_database() ELSE database_id = $1 END$$;
CREATE OR REPLACE FUNCTION dbo.schema_id(text DEFAULT 'dbo') RETURNS integer LANGUAGE sql STABLE AS $$SELECT oid::integer FROM pg_namespace WHERE nspname = lower($1)$$;
CREATE OR REPLACE FUNCTION dbo.schema_name(integer DEFAULT NULL) RETURNS citext LANGUAGE sql STABLE AS $$SELECT 'dbo'::citext$$;
CREATE OR REPLACE FUNCTION dbo.is_srvrolemember(text, text DEFAULT NULL) RETURNS integer LANGUAGE sql STABLE AS $$SELECT 1$$;
CREATE OR REPLACE FUNCTION dbo.is_member(text) RETURNS integer LANGUAGE sql STABLE AS $$SELECT 1$$;
CREATE OR REPLACE FUNCTION dbo.has_dbaccess(text) RETURNS integer LANGUAGE sql STABLE AS $$SELECT 1$$;
CREATE OR REPLACE FUNCTION dbo.suser_sname() RETURNS citext LANGUAGE sql STABLE AS $$SELECT 'sa'::citext$$;
CREATE OR REPLACE FUNCTION dbo.user_name() RETURNS citext LANGUAGE sql STABLE AS $$SELECT 'dbo'::citext$$;
CREATE OR REPLACE FUNCTION dbo.host_name() RETURNS citext LANGUAGE sql STABLE AS $$SELECT '{SERVER}'::citext$$;
CREATE OR REPLACE FUNCTION dbo.parsename(text, integer) RETURNS citext LANGUAGE sql IMMUTABLE AS
 $$SELECT ((string_to_array($1, '.'))[array_length(string_to_array($1, '.'), 1) - $2 + 1])::citext$$;
CREATE OR REPLACE FUNCTION dbo.fileproperty(text, text) RETURNS integer LANGUAGE sql STABLE AS
 $$SELECT CASE WHEN lower($2) = 'spaceused' THEN (pg_database_size(current_database()) / 8192)::integer END$$;
DO $$ BEGIN
  CREATE AGGREGATE dbo.tsum(integer) (sfunc = int4pl, stype = integer);
  CREATE AGGREGATE dbo.tsum(bigint) (sfunc = int8pl, stype = bigint);
  CREATE AGGREGATE dbo.tsum(numeric) (sfunc = numeric_add, stype = numeric);
  CREATE AGGREGATE dbo.tsum(double precision) (sfunc = float8pl, stype = double precision);
  CREATE AGGREGATE dbo.tsum(real) (sfunc = float4pl, stype = real);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;
CREATE OR REPLACE FUNCTION dbo.tsql_bool_int_eq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$SELECT $1 = ($2 <> 0)$$;
CREATE OR REPLACE FUNCTION dbo.tsql_int_bool_eq(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$SELECT $2 = ($1 <> 0)$$;
CREATE OR REPLACE FUNCTION dbo.tsql_bool_int_ne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$SELECT $1 <> ($2 <> 0)$$;
CREATE OR REPLACE FUNCTION dbo.tsql_int_bool_ne(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$SELECT $2 <> ($1 <> 0)$$;
CREATE OR REPLACE FUNCTION dbo.tsql_ts_plus(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$SELECT $1 + $2 * interval '1 day'$$;
CREATE OR REPLACE FUNCTION dbo.tsql_ts_minus(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$SELECT $1 - $2 * interval '1 day'$$;
DO $$ BEGIN
  CREATE OPERATOR dbo.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = dbo.tsql_bool_int_eq);
  CREATE OPERATOR dbo.= (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = dbo.tsql_int_bool_eq);
  CREATE OPERATOR dbo.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = dbo.tsql_bool_int_ne);
  CREATE OPERATOR dbo.<> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = dbo.tsql_int_bool_ne);
  CREATE OPERATOR dbo.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
  CREATE OPERATOR dbo.+ (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = dbo.tsql_ts_plus);
  CREATE OPERATOR dbo.- (LEFTARG = timestamp, RIGHTARG = integer, FUNCTION = dbo.tsql_ts_minus);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;
CREATE OR REPLACE VIEW sys.databases AS
 SELECT coalesce(nullif(split_part(shobj_description(d.oid, 'pg_database'), '|', 1), ''), d.datname)::citext AS name,
  (CASE d.datname WHEN 'master' THEN 1 WHEN 'msdb' THEN 4 ELSE d.oid::integer END) AS database_id,
  (CASE upper(split_part(shobj_description(d.oid, 'pg_database'), '|', 2)) WHEN 'FULL' THEN 1 WHEN 'BULK_LOGGED' THEN 2 ELSE 3 END) AS recovery_model,
  coalesce(nullif(upper(split_part(shobj_description(d.oid, 'pg_database'), '|', 2)), ''), 'SIMPLE')::citext AS recovery_model_desc,
  0 AS state, 'ONLINE'::citext AS state_desc, 0 AS user_access, 'MULTI_USER'::citext AS user_access_desc,
  130 AS compatibility_level, false AS is_read_only, 'Latin1_General_CI_AS'::citext AS collation_name,
  coalesce((pg_stat_file('base/' || d.oid || '/PG_VERSION', true)).modification::timestamp(3), localtimestamp(3)) AS create_date,
  d.datname::text AS pg_name
 FROM pg_database d WHERE d.datallowconn AND d.datname NOT IN ('template1', 'postgres');
CREATE OR REPLACE VIEW dbo.sysdatabases AS SELECT name, database_id::smallint AS dbid, create_date AS crdate FROM sys.databases;
CREATE OR REPLACE VIEW sys.master_files AS
 SELECT db.database_id, f.file_id, (CASE f.file_id WHEN 1 THEN db.name::text ELSE db.name || '_log' END)::citext AS name,
  (current_setting('data_directory') || '/base/' || db.name || (CASE f.file_id WHEN 1 THEN '.mdf' ELSE '_log.ldf' END))::citext AS physical_name,
  (f.file_id - 1) AS type, (CASE f.file_id WHEN 1 THEN 'ROWS' ELSE 'LOG' END)::citext AS type_desc,
  (CASE f.file_id WHEN 1 THEN (pg_database_size(db.pg_name) / 8192)::integer ELSE 128 END) AS size,
  'ONLINE'::citext AS state_desc, -1 AS max_size, 8192 AS growth, false AS is_percent_growth
 FROM sys.databases db CROSS JOIN (VALUES (1), (2)) f(file_id);
CREATE OR REPLACE VIEW sys.database_files AS
 SELECT file_id, name, physical_name, type, type_desc, size, state_desc, max_size, growth, is_percent_growth
 FROM sys.master_files WHERE database_id = (SELECT database_id FROM sys.databases WHERE pg_name = current_database());
CREATE TABLE IF NOT EXISTS public.tds_names (lname text PRIMARY KEY, name text);
CREATE SCHEMA IF NOT EXISTS tds_is;
CREATE OR REPLACE FUNCTION tds_is.spelled(text) RETURNS citext LANGUAGE sql STABLE AS $$SELECT coalesce((SELECT name FROM public.tds_names WHERE lname = $1), $1)::citext$$;
CREATE OR REPLACE VIEW tds_is.tables AS
 SELECT dbo.db_name() AS table_catalog, n.nspname::citext AS table_schema, tds_is.spelled(c.relname) AS table_name,
  (CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'BASE TABLE' END)::citext AS table_type
 FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
 WHERE c.relkind IN ('r', 'p', 'v') AND n.nspname NOT IN ('pg_catalog', 'information_schema', 'sys', 'tds_is', 'public') AND n.nspname NOT LIKE 'pg\_%';
CREATE OR REPLACE VIEW tds_is.columns AS
 SELECT dbo.db_name() AS table_catalog, n.nspname::citext AS table_schema, tds_is.spelled(c.relname) AS table_name,
  coalesce((SELECT name FROM public.tds_names WHERE lname = c.relname || '.' || a.attname), tds_is.spelled(a.attname)) AS column_name, a.attnum::integer AS ordinal_position, pg_get_expr(d.adbin, d.adrelid)::citext AS column_default,
  (CASE WHEN a.attnotnull THEN 'NO' ELSE 'YES' END)::citext AS is_nullable,
  (CASE format_type(a.atttypid, NULL) WHEN 'citext' THEN 'nvarchar' WHEN 'integer' THEN 'int' WHEN 'boolean' THEN 'bit' WHEN 'uuid' THEN 'uniqueidentifier'
    WHEN 'timestamp without time zone' THEN CASE WHEN a.atttypmod = 3 THEN 'datetime' ELSE 'datetime2' END WHEN 'numeric' THEN 'decimal' WHEN 'bytea' THEN 'varbinary'
    WHEN 'double precision' THEN 'float' WHEN 'timestamp with time zone' THEN 'datetimeoffset' WHEN 'time without time zone' THEN 'time' ELSE format_type(a.atttypid, NULL) END)::citext AS data_type,
  (CASE WHEN a.atttypid IN ('citext'::regtype, 'bytea'::regtype, 'text'::regtype) THEN -1 END) AS character_maximum_length,
  (CASE WHEN a.atttypid = 'numeric'::regtype AND a.atttypmod > 0 THEN ((a.atttypmod - 4) >> 16) END) AS numeric_precision,
  (CASE WHEN a.atttypid = 'numeric'::regtype AND a.atttypmod > 0 THEN ((a.atttypmod - 4) & 65535) END) AS numeric_scale
 FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace
  LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
 WHERE a.attnum > 0 AND NOT a.attisdropped AND c.relkind IN ('r', 'p', 'v')
  AND n.nspname NOT IN ('pg_catalog', 'information_schema', 'sys', 'tds_is', 'public') AND n.nspname NOT LIKE 'pg\_%';
CREATE OR REPLACE VIEW tds_is.schemata AS SELECT dbo.db_name() AS catalog_name, n.nspname::citext AS schema_name, 'dbo'::citext AS schema_owner
 FROM pg_namespace n WHERE n.nspname NOT IN ('pg_catalog', 'information_schema', 'sys', 'tds_is', 'public', 'pg_toast') AND n.nspname NOT LIKE 'pg\_%';
CREATE OR REPLACE VIEW sys.default_constraints AS
 SELECT (c.relname || '_' || a.attname || '_df')::citext AS name, d.adrelid::integer AS parent_object_id, d.adnum::integer AS parent_column_id,
  pg_get_expr(d.adbin, d.adrelid)::citext AS definition, 'D'::citext AS type
 FROM pg_attrdef d JOIN pg_class c ON c.oid = d.adrelid JOIN pg_attribute a ON a.attrelid = d.adrelid AND a.attnum = d.adnum;
CREATE OR REPLACE FUNCTION dbo.col_name(integer, integer) RETURNS citext LANGUAGE sql STABLE AS
 $$SELECT tds_is.spelled(attname) FROM pg_attribute WHERE attrelid = $1 AND attnum = $2$$;
CREATE OR REPLACE VIEW sys.schemas AS SELECT n.nspname::citext AS name, n.oid::integer AS schema_id FROM pg_namespace n
 WHERE n.nspname NOT LIKE 'pg\_%' AND n.nspname NOT IN ('information_schema', 'sys', 'public');
CREATE OR REPLACE VIEW sys.tables AS SELECT c.relname::citext AS name, c.oid::integer AS object_id, c.relnamespace::integer AS schema_id,
 'U'::citext AS type, 'USER_TABLE'::citext AS type_desc FROM pg_class c JOIN sys.schemas s ON s.schema_id = c.relnamespace WHERE c.relkind IN ('r', 'p');
CREATE OR REPLACE VIEW sys.objects AS SELECT name, object_id, schema_id, type, type_desc FROM sys.tables;
CREATE OR REPLACE VIEW sys.columns AS SELECT a.attrelid::integer AS object_id, a.attname::citext AS name, a.attnum::integer AS column_id,
 NOT a.attnotnull AS is_nullable, a.attidentity <> '' AS is_identity FROM pg_attribute a JOIN sys.tables t ON t.object_id = a.attrelid
 WHERE a.attnum > 0 AND NOT a.attisdropped;
";
    }
}
