/*
 * Static helpers for the maintenance scheduler: turning a recurrence pattern into a Quartz cron
 * expression, running async work over a sequence, scheduling backup jobs, keeping per-job settings
 * in a Quartz JobDataMap under fixed string keys, calling the DatabaseBackup,
 * DatabaseIntegrityCheck and IndexOptimize stored procedures through Dapper, and probing a
 * connection string for server name, DNS name and sysadmin rights. Each Add or Set helper for the
 * map has a Get partner that reads the same key, so the two must stay in step:
 * "MaintenanceDbName", "ServerInstances", and "<host/instance>_ConnectString" and "_Dbs". The
 * stored-procedure helpers need a connection to a database in which those procedures exist.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Common.Logging;
using Dapper;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.MssqlMaintenance.Enums;
using Quartz;

namespace SYRATO.MssqlMaintenance.Extensions
{
    internal static class SqlMaintenanceExtensions
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SqlMaintenanceExtensions));

        /// <summary>
        /// Four outcomes: every day or chosen weekdays, each either repeating between a start and
        /// stop hour or firing once at a fixed time; with no weekday selected the result is null,
        /// which callers must handle.
        /// </summary>
        public static string ToCronScheduleStringForQuartz(this JobRecurrencePattern @this)
        {
            if (@this.Alldays)
            {
                if (!@this.RunOncePerDay)
                {
                    // Quartz cron fields are seconds, minutes, hours, day of month, month, day of
                    // week. Here the seconds, minute and hour range come from the start and stop
                    // times. A period under 60 adds a step; for example start 08:05, period 15 and
                    // stop 17:00 give "0 5/15 8-17 * * ?".
                    return
                        $"{@this.StartFromPointInTime.Seconds} {@this.StartFromPointInTime.Minutes}{(@this.PeriodInMinutes < 60 ? $"/{@this.PeriodInMinutes}" : string.Empty)} {@this.StartFromPointInTime.Hours}-{@this.StopAtPointInTime.Hours} * * ?";
                }

                // Once a day on every day, for example 02:30:00 gives "0 30 2 * * ?".
                return
                    $"{@this.PointInTimeForDailyRun.Seconds} {@this.PointInTimeForDailyRun.Minutes} {@this.PointInTimeForDailyRun.Hours} * * ?";
            }

            // With explicit weekdays, day-of-month becomes "?" because Quartz accepts a value in
            // only one of day-of-month and day-of-week. Days are always listed in Monday-to-Sunday
            // order.
            var days = new List<string>();
            if (@this.Monday)
            {
                days.Add("MON");
            }

            if (@this.Tuesday)
            {
                days.Add("TUE");
            }

            if (@this.Wednesday)
            {
                days.Add("WED");
            }

            if (@this.Thursday)
            {
                days.Add("THU");
            }

            if (@this.Friday)
            {
                days.Add("FRI");
            }

            if (@this.Saturday)
            {
                days.Add("SAT");
            }

            if (@this.Sunday)
            {
                days.Add("SUN");
            }

            if (!days.Any())
            {
                return null;
            }

            if (!@this.RunOncePerDay)
            {
                // Same repeating form as the every-day case with the weekday list appended, for
                // example Monday and Wednesday, 08:05, period 15, stop 17:00 give "0 5/15 8-17 ? *
                // MON,WED". A period of 60 or more adds no step, so the job fires once an hour at
                // the start minute.
                return
                    $"{@this.StartFromPointInTime.Seconds} {@this.StartFromPointInTime.Minutes}{(@this.PeriodInMinutes < 60 ? $"/{@this.PeriodInMinutes}" : string.Empty)} {@this.StartFromPointInTime.Hours}-{@this.StopAtPointInTime.Hours} ? * {days.Aggregate((a, b) => a + "," + b)}";
            }

            // Once a day on the chosen days, for example 02:30:00 on Saturday and Sunday gives "0
            // 30 2 ? * SAT,SUN".
            return
                $"{@this.PointInTimeForDailyRun.Seconds} {@this.PointInTimeForDailyRun.Minutes} {@this.PointInTimeForDailyRun.Hours} ? * {days.Aggregate((a, b) => a + "," + b)}";
        }

        /// <summary>
        /// Starts one Task.Run per item at once with no limit; the returned task completes when all
        /// bodies finish and carries every exception thrown by them.
        /// </summary>
        public static Task ForEachAsync<T>(this IEnumerable<T> source, Func<T, Task> body)
        {
            return Task.WhenAll(
                from item in source
                select Task.Run(() => body(item)));
        }

        /// <summary>
        /// Splits the source into dop partitions, each drained one item after another by its own
        /// task, so at most dop bodies run at the same time; for example dop 4 with 10 items runs
        /// four workers that share the items as they become free.
        /// </summary>
        public static Task ForEachAsync<T>(this IEnumerable<T> source, int dop, Func<T, Task> body)
        {
            return Task.WhenAll(
                from partition in Partitioner.Create(source).GetPartitions(dop)
                select Task.Run(async () =>
                {
                    while (partition.MoveNext())
                        await body(partition.Current);
                }));
        }

        /// <summary>
        /// The job is named nameOfJob and its trigger "Trigger" plus that name, so the two names
        /// are tied; the job data map travels with the job to each DatabaseBackupJob run.
        /// </summary>
        internal static void ScheduleBackupJob(this IScheduler @this, string nameOfJob, string cronScheduleMask,
            JobDataMap jobDataMap)
        {
            var job = JobBuilder.Create<DatabaseBackupJob>().WithIdentity(nameOfJob).UsingJobData(jobDataMap).Build();

            ITrigger jobTrigger = TriggerBuilder.Create().WithIdentity("Trigger" + nameOfJob).WithCronSchedule(cronScheduleMask,
                x =>
                {
                    // With fire-and-proceed, a missed firing (for example while the scheduler was
                    // stopped) runs once as soon as possible and the cron schedule then continues.
                    x.WithMisfireHandlingInstructionFireAndProceed();
                }).ForJob(job).Build();

            @this.ScheduleJob(job, jobTrigger);
        }

        /// <summary>
        /// Writing the same value again changes nothing; a different value replaces the old pair by
        /// removing the exact key and value first, so Add never meets an existing key.
        /// </summary>
        internal static void SetMaintenanceDatabaseName(this JobDataMap @this, string maintenanceDbName)
        {
            if (@this.TryGetValue("MaintenanceDbName", out var entry))
            {
                if (maintenanceDbName == entry as string)
                {
                    return;
                }

                @this.Remove(new KeyValuePair<string, object>("MaintenanceDbName", entry));
            }

            @this.Add("MaintenanceDbName", maintenanceDbName);
        }

        /// <summary>
        /// Returns null when the key is absent, so callers can tell an unset name from a stored
        /// one.
        /// </summary>
        internal static string GetMaintenanceDatabaseName(this JobDataMap @this)
        {
            if (@this.ContainsKey("MaintenanceDbName"))
            {
                return @this.GetString("MaintenanceDbName");
            }

            return null;
        }

        internal static void AddServerInstances(this JobDataMap @this, IReadOnlyList<string> instances)
        {
            @this.Add("ServerInstances", instances);
        }

        /// <summary>
        /// An absent key gives an empty list, but a stored value that is not a List&lt;string&gt;
        /// comes back as null through the as cast.
        /// </summary>
        internal static IReadOnlyList<string> GetServerInstances(this JobDataMap @this)
        {
            if (@this.ContainsKey("ServerInstances"))
            {
                return @this.Get("ServerInstances") as List<string>;
            }

            return new List<string>();
        }

        /// <summary>
        /// Keys are built from HostAndInstance, so an instance "SQL01/DEV" stores
        /// "SQL01/DEV_ConnectString" and "SQL01/DEV_Dbs"; the Get helpers below must receive that
        /// same combined string.
        /// </summary>
        internal static void AddInstanceInfo(this JobDataMap @this, SqlInstanceInformation sqlInstanceInformation)
        {
            @this.Add(sqlInstanceInformation.HostAndInstance + "_ConnectString",
                sqlInstanceInformation.SysAdminConnectionToHost);
            @this.Add(sqlInstanceInformation.HostAndInstance + "_Dbs", sqlInstanceInformation.Databases);
        }

        internal static string GetAdminConnection(this JobDataMap @this, string hostname)
        {
            var key = hostname + "_ConnectString";
            if (@this.ContainsKey(key))
            {
                return @this.GetString(key);
            }

            return null;
        }

        /// <summary>
        /// Unlike GetServerInstances, an absent key returns null rather than an empty list, and a
        /// stored value that is not a List&lt;string&gt; also returns null.
        /// </summary>
        internal static IReadOnlyList<string> GetDatabasesToMaintain(this JobDataMap @this, string hostname)
        {
            var key = hostname + "_Dbs";
            if (@this.ContainsKey(key))
            {
                return @this.Get(key) as List<string>;
            }

            return null;
        }

        /// <summary>
        /// Only master and msdb count, compared case-insensitively through ToLower; any other name,
        /// model and tempdb included, returns false, and a null name throws.
        /// </summary>
        internal static bool IsDatabaseSystemDatabase(this string database)
        {
            return database.ToLower().Equals("master") || database.ToLower().Equals("msdb");
        }

        /// <summary>
        /// Returns the row count Dapper reports for the procedure call, or 0 without contacting the
        /// server when a differential or log backup is requested for master or msdb, since only
        /// full backups are run for those two.
        /// </summary>
        internal static int ExecuteDatabaseBackupUsingOlaScripts(this SqlConnection @this, string database,
            DatabaseBackupType backupType, string backupDirectory, int cleanupHours, int timeout)
        {
            if (IsDatabaseSystemDatabase(database) && backupType != DatabaseBackupType.Full)
            {
                return 0;
            }

            // Maps the enum to the text values passed as @BackupType; NotSpecified and any unknown
            // value throw before anything is sent.
            string backuptype;
            switch (backupType)
            {
                case DatabaseBackupType.Full:
                    backuptype = "FULL";
                    break;
                case DatabaseBackupType.Differential:
                    backuptype = "DIFF";
                    break;
                case DatabaseBackupType.TransactionLog:
                    backuptype = "LOG";
                    break;
                case DatabaseBackupType.NotSpecified:
                default:
                    throw new ArgumentOutOfRangeException(nameof(backupType), backupType, null);
            }

            var queryParams = new DynamicParameters();
            queryParams.Add("@Databases", database);
            // A blank directory leaves @Directory out of the call entirely instead of sending an
            // empty string.
            if (!string.IsNullOrWhiteSpace(backupDirectory))
            {
                queryParams.Add("@Directory", backupDirectory);
            }

            queryParams.Add("@BackupType", backuptype);

            // Fixed option values always sent with every backup: verify, checksum, table logging
            // and change of backup type, each as "Y".
            queryParams.Add("@Verify", "Y");
            queryParams.Add("@CheckSum", "Y");
            queryParams.Add("@LogToTable", "Y");
            queryParams.Add("@ChangeBackupType", "Y");

            // Zero or a negative value leaves @CleanupTime out; a positive value such as 48 is
            // passed unchanged as a number of hours.
            if (cleanupHours > 0)
            {
                queryParams.Add("@CleanupTime", cleanupHours);
            }

            // The timeout is the ADO.NET command timeout in seconds and applies to the whole
            // procedure call.
            return @this.Execute(new CommandDefinition("DatabaseBackup", queryParams, commandTimeout: timeout,
                commandType: CommandType.StoredProcedure));
        }

        /// <summary>
        /// Runs only the CHECKDB check for the given database and logs to the table; returns the
        /// row count Dapper reports.
        /// </summary>
        internal static int ExecuteDatabaseIntegrityCheckUsingOlaScripts(this SqlConnection @this, string database,
            int timeout)
        {
            var queryParams = new DynamicParameters();
            queryParams.Add("@Databases", database);
            queryParams.Add("@CheckCommands", "CHECKDB");
            queryParams.Add("@LogToTable", "Y");

            return @this.Execute(new CommandDefinition("DatabaseIntegrityCheck", queryParams, commandTimeout: timeout,
                commandType: CommandType.StoredProcedure));
        }

        /// <summary>
        /// Sends no fragmentation parameters, so index handling is left to the procedure, and
        /// restricts statistics updates to modified ones.
        /// </summary>
        internal static int ExecuteIndexMaintenanceUsingOlaScripts(this SqlConnection @this,
            string database, int timeout)
        {
            var queryParams = new DynamicParameters();
            queryParams.Add("@Databases", database);

            queryParams.Add("@UpdateStatistics", "ALL");
            queryParams.Add("@OnlyModifiedStatistics", "Y");
            queryParams.Add("@LogToTable", "Y");

            return @this.Execute(new CommandDefinition("IndexOptimize", queryParams, commandTimeout: timeout,
                commandType: CommandType.StoredProcedure));
        }

        /// <summary>
        /// Calls the same IndexOptimize procedure as index maintenance, but sends both
        /// fragmentation parameters as null and does not limit the statistics update to modified
        /// statistics.
        /// </summary>
        internal static int ExecuteStatisticsMaintenanceUsingOlaScripts(this SqlConnection @this,
            string database, int timeout)
        {
            var queryParams = new DynamicParameters();
            queryParams.Add("@Databases", database);

            queryParams.Add("@FragmentationHigh", null);
            queryParams.Add("@FragmentationMedium", null);
            queryParams.Add("@UpdateStatistics", "ALL");
            queryParams.Add("@LogToTable", "Y");

            return @this.Execute(new CommandDefinition("IndexOptimize", queryParams, commandTimeout: timeout,
                commandType: CommandType.StoredProcedure));
        }

        /// <summary>
        /// Null, empty or whitespace-only script text is skipped, so the collection holds only
        /// scripts with content.
        /// </summary>
        internal static void AddScriptContentIfNotEmpty(this StringCollection @this, string scriptContent)
        {
            if (string.IsNullOrWhiteSpace(scriptContent))
            {
                return;
            }

            @this.Add(scriptContent);
        }

        /// <summary>
        /// "Sales" becomes "[Sales]", "[Sales]" is returned unchanged, and a name with only one
        /// bracket such as "[Sales" throws.
        /// </summary>
        internal static string ToDatabaseNameInBrackets(this string databaseName)
        {
            if (databaseName.StartsWith("[") && databaseName.EndsWith("]"))
            {
                return databaseName;
            }

            if (databaseName.StartsWith("[") || databaseName.EndsWith("]"))
            {
                throw new Exception("databaseName '" + databaseName + "' is invalid!");
            }

            return "[" + databaseName + "]";
        }

        /// <summary>
        /// Connects to master and reads sys.databases for the stored database name; when no row
        /// matches, FirstOrDefault returns 0. The name was upper-cased in the constructor, so
        /// matching depends on the server collation.
        /// </summary>
        internal static int GetRecoveryModel(this DbConnectionsWithAdditionalInfo @this)
        {
            var sqlConnectionStringBuilder = new SqlConnectionStringBuilder(@this.ConnectionString);
            sqlConnectionStringBuilder.InitialCatalog = "master";

            using (var conn = new SqlConnection(sqlConnectionStringBuilder.ToString()))
            {
                var queryParams = new DynamicParameters();
                queryParams.Add("database", @this.Database);

                conn.Open();
                return conn
                    .Query<int>("SELECT recovery_model as RecoveryModel FROM sys.databases where [name] = @database",
                        queryParams)
                    .ToList().FirstOrDefault();
            }
        }

        /// <summary>
        /// Splits the data source at its first backslash, so "sql01\DEV" gives host "sql01" and
        /// instance "DEV", while a source without a backslash gives an empty instance. Three
        /// independent probes follow, each logged and swallowed on failure, so the method always
        /// returns an object.
        /// </summary>
        internal static DbConnectionsWithAdditionalInfo ToDbConnectionsWithAdditionalInfo(
            this ConnectionInfo @this)
        {
            var sqlConnectionStringBuilder = new SqlConnectionStringBuilder(@this.ConnectionString);

            var dataSource = sqlConnectionStringBuilder.DataSource;

            var host = dataSource.Contains("\\")
                ? dataSource.Substring(0, dataSource.IndexOf("\\", StringComparison.InvariantCulture))
                : dataSource;

            var instance = dataSource.Contains("\\")
                ? dataSource.Substring(dataSource.IndexOf("\\", StringComparison.InvariantCulture) + 1)
                : string.Empty;

            var database = sqlConnectionStringBuilder.InitialCatalog;

            // Probes run against master so they work even when the target database is missing or
            // not accessible; the original catalog is put back before returning.
            sqlConnectionStringBuilder.InitialCatalog = "master";

            var hasAdminPriviledges = false;
            var connectionSuccessful = false;
            var serverName = string.Empty;
            try
            {
                using (var conn = new SqlConnection(sqlConnectionStringBuilder.ToString()))
                {
                    // Dapper opens the closed connection for this query; MachineName is the
                    // server's own machine name and may differ from the host in the connection
                    // string.
                    serverName = conn.QueryFirst<string>("Select SERVERPROPERTY('MachineName')");
                }

                // Set only after the query returned, so any connect or query failure leaves it
                // false.
                connectionSuccessful = true;
            }
            catch (Exception e)
            {
                Log.Error(m => m(e.Message), e);
            }

            var servername = "";
            var dnsResolved = false;

            try
            {
                // Resolves the host part of the data source and takes the host name reported by
                // DNS; a lookup failure leaves the name empty.
                servername = Dns.GetHostEntry(host).HostName;
                dnsResolved = true;
            }
            catch (Exception e)
            {
                Log.Error(m => m(e.Message), e);
            }

            try
            {
                using (var conn = new SqlConnection(sqlConnectionStringBuilder.ToString()))
                {
                    // IS_SRVROLEMEMBER returns 1 for a member of sysadmin and 0 otherwise; an
                    // empty result becomes 0 through FirstOrDefault, so rights are only assumed
                    // when the server answers with a non-zero value.
                    hasAdminPriviledges =
                        conn.Query<int>("select IS_SRVROLEMEMBER('sysadmin')").ToList().FirstOrDefault() != 0;
                }
            }
            catch (Exception e)
            {
                Log.Error(m => m(e.Message), e);
            }

            // Restores the original catalog so the stored connection string points at the original
            // database again and not at master.
            sqlConnectionStringBuilder.InitialCatalog = database;

            // The machine name from the server becomes Hostname, the DNS name becomes DnsHostname,
            // and the host part of the data source becomes ServerIpOrName.
            return new DbConnectionsWithAdditionalInfo(sqlConnectionStringBuilder.ToString(), serverName, servername,
                host, instance, sqlConnectionStringBuilder.InitialCatalog, hasAdminPriviledges, @this.IsDefault,
                @this.ApplicationId, connectionSuccessful, dnsResolved);
        }
    }
}
