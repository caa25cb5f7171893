using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using Moq;
using Newtonsoft.Json;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using SimpleInjector;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.MssqlMaintenance;
using SYRATO.MssqlMaintenance.Backup;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerModules.Tests
{
    /// <summary>
    /// The SQL maintenance module (SYRATO.MssqlMaintenance.dll) as the ServerService loads it. The settings live
    /// behind mocked CQRS processors; the instances come from a mocked collector (the real one asks the connection
    /// info service over its pipe); the online licence service is a mock.
    /// </summary>
    public class MssqlMaintenanceTests
    {
        // Nothing listens there: a backup run fails at connecting, as with a stopped SQL Server.
        private static readonly string AdminConnection = "Data Source=127.0.0.1," + OlsStandIn.FreePort() + ";Initial Catalog=master;User ID=sa;Password=x;Connect Timeout=2";

        private readonly Mock<IQueryProcessor> _queries = new Mock<IQueryProcessor>();
        private readonly Mock<ICommandProcessor> _commands = new Mock<ICommandProcessor>();
        private readonly Mock<IOnlineLicenseServiceSellezo> _ols = new Mock<IOnlineLicenseServiceSellezo>();
        private readonly Container _container = new Container();
        private string _storedSettings;
        private List<SqlInstanceInformation> _instances;

        public MssqlMaintenanceTests()
        {
            _queries.Setup(x => x.Process(It.IsAny<GetSqlMaintenanceSettingsQuery>())).Returns(() => _storedSettings);
            _commands.Setup(x => x.Process(It.IsAny<ICommand>())).Callback((ICommand c) =>
            {
                if (c is SaveSqlMaintenanceSettingsCommand save) _storedSettings = save.Settings;
            });
            var evsaNex = new Mock<IEvsaNex>();
            evsaNex.Setup(x => x.OsaId).Returns(Guid.NewGuid());
            evsaNex.Setup(x => x.SellezoId).Returns("0000-1111");
            var collector = new Mock<IServerAndDatabaseCollector>();
            _instances = new List<SqlInstanceInformation>
            {
                new SqlInstanceInformation("SQLHOST", "SELLEZO", AdminConnection, null, new List<string> { "VCS", "SELLEZO" }, new List<string>(), 9000),
                new SqlInstanceInformation("OHNEADMIN", "", null, null, new List<string> { "TCS" }, new List<string>(), 156000)
            };
            collector.Setup(x => x.GetAllDefinedDatabaseConnectionsWithoutExceptions()).Returns(() => _instances);
            collector.Setup(x => x.GetConnectionsWithAdditionalInfos()).Returns(new List<DbConnectionsWithAdditionalInfo>());

            _container.Options.AllowOverridingRegistrations = true;
            _container.RegisterInstance(_queries.Object);
            _container.RegisterInstance(_commands.Object);
            _container.RegisterInstance(_ols.Object);
            _container.RegisterInstance(evsaNex.Object);
            _container.LoadModules(Path.GetDirectoryName(typeof(MssqlMaintenanceTests).Assembly.Location), "SYRATO.MssqlMaintenance.dll");
            _container.RegisterInstance(collector.Object);
        }

        private static SqlMaintenanceSettings Settings(bool enabled, JobRecurrencePattern logPattern) =>
            SqlMaintenanceSettings.Create(enabled,
                JobRecurrencePattern.CreateOncePerWeekPattern(DayOfWeek.Saturday, new TimeSpan(22, 0, 0)),
                JobRecurrencePattern.CreateOncePerDayPattern(new TimeSpan(21, 30, 0), DayOfWeek.Saturday, DayOfWeek.Sunday),
                logPattern, new SqlMaintenanceSignalisation(), new List<SqlDatabaseInformation>(), 2, 600, new List<SqlBackupInformation>());

        [Fact]
        public void Settings_are_read_cached_and_saved_as_json()
        {
            var manager = _container.GetInstance<ISqlMaintenanceSettingsManager>();

            // Nothing stored yet, or unreadable: defaults with backups off.
            _storedSettings = "{kaputt";
            Assert.False(manager.GetSettings().BackupEnabled);

            manager.SaveSettings(Settings(true, JobRecurrencePattern.CreatePeriodicalEveryDayPattern(new TimeSpan(7, 0, 0), new TimeSpan(19, 0, 0), 15)));
            var settings = manager.GetSettings();
            Assert.True(settings.BackupEnabled);
            Assert.Equal(15, settings.BackupLogPattern.PeriodInMinutes);
            Assert.Equal(2, settings.CleanupTimeWeeks);
            // The decorator answers from its cache until the next save.
            manager.GetSettings();
            _queries.Verify(x => x.Process(It.IsAny<GetSqlMaintenanceSettingsQuery>()), Times.Exactly(2));
        }

        [Fact]
        public void Start_schedules_the_three_backup_types_and_an_immediate_run_reports_its_failure()
        {
            var logPattern = JobRecurrencePattern.CreatePeriodicalEveryDayPattern(new TimeSpan(6, 15, 0), new TimeSpan(20, 0, 0), 30, DayOfWeek.Sunday);
            _storedSettings = JsonConvert.SerializeObject(Settings(false, logPattern));
            var worker = _container.GetInstance<IMaintenanceWorker>();
            var scheduler = new StdSchedulerFactory().GetScheduler().Result;

            // Backups switched off: nothing is scheduled.
            worker.Start();
            Assert.Empty(scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).Result);

            _container.GetInstance<ISqlMaintenanceSettingsManager>().SaveSettings(Settings(true, logPattern));
            worker.RestartWithoutPrepare();
            scheduler = new StdSchedulerFactory().GetScheduler().Result;
            try
            {
                string Cron(string job) => ((ICronTrigger)scheduler.GetTriggersOfJob(new JobKey(job)).Result.Single()).CronExpressionString;
                Assert.Equal("0 0 22 ? * SAT", Cron("Full"));
                Assert.Equal("0 30 21 ? * MON,TUE,WED,THU,FRI", Cron("Differential"));
                // The periodic log backup starts at its start minute (06:15, 06:45, ...).
                Assert.Equal("0 15/30 6-20 ? * MON,TUE,WED,THU,FRI,SAT", Cron("TransactionLog"));

                // Only the instance with a sysadmin connection is handed to the jobs.
                var data = scheduler.GetJobDetail(new JobKey("Full")).Result.JobDataMap;
                Assert.Equal(new[] { "SQLHOST/SELLEZO" }, (List<string>)data["ServerInstances"]);
                Assert.Equal(AdminConnection, data["SQLHOST/SELLEZO_ConnectString"]);

                // Run the full backup now: the server cannot be reached, which is reported to the online licence service.
                scheduler.TriggerJob(new JobKey("Full")).Wait();
                var deadline = DateTime.Now.AddSeconds(30);
                while (DateTime.Now < deadline && !_ols.Invocations.Any(i => i.Method.Name == nameof(IOnlineLicenseServiceSellezo.TransmitDatabaseBackupMessage)))
                    Thread.Sleep(200);
                _ols.Verify(x => x.TransmitDatabaseBackupMessage(It.Is<DatabaseBackupInfo>(i =>
                    i.DatabaseName == "SyratoMaintenanceObjects" && i.SellezoId == "0000-1111" &&
                    i.Message.StartsWith("Backup fehlgeschlagen!\nFehler beim Herstellen der Verbindung zum Datenbank-Server!"))), Times.Once);
            }
            finally
            {
                worker.Stop();
            }
            // Stop starts Quartz's shutdown and does not wait for it.
            Assert.True(SpinWait.SpinUntil(() => scheduler.IsShutdown, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void PrepareDatabases_switches_to_full_recovery_backs_up_at_once_and_reports_on_the_SQL_Server()
        {
            // The SQL Server stand-in of the test run (scripts/services.sh).
            var server = "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSTANDIN_PORT") ?? "1433") + ";User ID=sa;Password=Sellezo-Test-1;Connect Timeout=15;";
            void Execute(string sql)
            {
                using (var connection = new SqlConnection(server + "Initial Catalog=master"))
                using (var command = new SqlCommand(sql, connection))
                {
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            Execute("IF DB_ID('WartungTest') IS NOT NULL DROP DATABASE [WartungTest]");
            Execute("CREATE DATABASE [WartungTest]");
            Execute("ALTER DATABASE [WartungTest] SET RECOVERY SIMPLE");
            _instances = new List<SqlInstanceInformation> { new SqlInstanceInformation("SQLHOST", "", server + "Initial Catalog=master", null, new List<string> { "WartungTest" }, new List<string>(), 9000) };
            _storedSettings = JsonConvert.SerializeObject(Settings(true, JobRecurrencePattern.CreatePeriodicalEveryDayPattern(new TimeSpan(6, 0, 0), new TimeSpan(20, 0, 0), 30)));
            var functions = _container.GetInstance<ISqlMaintenanceFunctions>();
            var database = SqlDatabaseInformation.Create("SQLHOST", "", "WartungTest", 3);

            // A database in the simple recovery model cannot be switched to it again.
            Assert.Throws<ArgumentException>(() => functions.SwitchRecoveryModelToSimple(database));

            _container.GetInstance<IMaintenanceWorker>().PrepareDatabases();

            var log = _container.GetInstance<ILoggingHandler>().GetAllLogEntries().Where(e => e.DatabaseName.EndsWith(" WartungTest")).Select(e => e.Message).ToList();
            Assert.Contains("Start database integrity check", log);
            Assert.Contains("Ende 'Full' backup", log);
            Assert.DoesNotContain(log, m => m.Contains("fehlgeschlagen"));
            _ols.Verify(x => x.TransmitDatabaseBackupMessage(It.IsAny<DatabaseBackupInfo>()), Times.Never);

            SqlDatabaseBackupInformationDto Sent()
            {
                SqlMaintenanceInformationsDto sent = null;
                _ols.Setup(x => x.TransmitDatabaseBackupInformations(It.IsAny<SqlMaintenanceInformationsDto>())).Callback((SqlMaintenanceInformationsDto i) => sent = i);
                functions.SendSqlDatabaseBackupInformationsToOls();
                return sent.DatabaseBackupInformations.Single();
            }
            var info = Sent();
            Assert.Equal("WartungTest", info.DatabaseName);
            Assert.Equal("Voll", info.RecoveryModel);
            Assert.Equal(DateTime.Today, info.LastBackupInformations.Single(b => b.Type == "Voll").Date.Value.Date);

            // The scheduled differential backup, started now by its trigger, runs on the same databases.
            var worker = _container.GetInstance<IMaintenanceWorker>();
            worker.Start();
            try
            {
                new StdSchedulerFactory().GetScheduler().Result.TriggerJob(new JobKey("Differential")).Wait();
                var deadline = DateTime.Now.AddSeconds(60);
                while (DateTime.Now < deadline && Sent().LastBackupInformations.Single(b => b.Type == "Differenziell").Date.Value.Date != DateTime.Today)
                    Thread.Sleep(500);
                Assert.Equal(DateTime.Today, Sent().LastBackupInformations.Single(b => b.Type == "Differenziell").Date.Value.Date);
                _ols.Verify(x => x.TransmitDatabaseBackupMessage(It.IsAny<DatabaseBackupInfo>()), Times.Never);
            }
            finally
            {
                worker.Stop();
            }

            // The maintenance status page: the last backup of each type (PIVOT over msdb's backupset) and the backup directory.
            var status = _container.GetInstance<ISqlMaintenanceInformationManager>().GetDatabaseInformation().Single();
            Assert.Equal("WartungTest", status.DatabaseName);
            Assert.Equal(DateTime.Today, status.LastBackupFull.Value.Date);
            Assert.Equal(DateTime.Today, status.LastBackupDiffential.Value.Date);
            Assert.Null(status.LastBackupLog);
            Assert.Equal(Environment.GetEnvironmentVariable("SQLSTANDIN_BACKUPDIR"), status.BackupPath);

            functions.SwitchRecoveryModelToSimple(database);
            Assert.Equal("Einfach", Sent().RecoveryModel);
        }
    }
}
