/*
 * Periodically gathers facts about the local installation and reports them to an online license
 * service, alongside a few maintenance jobs. The constructor starts a timer that first fires after
 * five minutes. Each firing runs HandleTransmission, which switches the interval to one day,
 * builds one system-information snapshot and then calls a fixed sequence of transmit and
 * maintenance steps. Each step catches and logs its own exceptions, so one failing step does not
 * stop the ones after it. Connection data is read from a connection-info admin service through a
 * channel factory that is created lazily and shared by every query.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Timers;
using Common.Logging;
using Dapper;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.LicensingContracts_;
using SYRATO.MssqlMaintenance;
using SYRATO.MssqlMaintenance.Common;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using Newtonsoft.Json;

namespace SYRATO.SELLEZO.InformationTransmitter_
{
	public class SystemInformationTransmitter : ISystemInformationTransmitter
	{
		#region Ctor
		public SystemInformationTransmitter(
			IEvsaNex evsaNex,
			IOnlineLicenseServiceSellezo onlineLicenseService,
			IQueryProcessor queryProcessor,
			ICommandProcessor commandProcessor,
			ILicenseConverter licenseConverter,
			IMaintenanceWorker maintenanceWorker,
			ISqlMaintenanceFunctions sqlMaintenanceFunctions,
			ITseClient tseClient,
			ISetupProvider setupProvider)
		{
			_evsaNex = evsaNex;
			_onlineLicenseService = onlineLicenseService;
			_queryProcessor = queryProcessor;
			_commandProcessor = commandProcessor;
			_licenseConverter = licenseConverter;
			_maintenanceWorker = maintenanceWorker;
			_sqlMaintenanceFunctions = sqlMaintenanceFunctions;
			_tseClient = tseClient;
			_setupProvider = setupProvider;
			_log = LogManager.GetLogger<SystemInformationTransmitter>();

			// System.Timers.Timer raises Elapsed on a thread-pool thread and, with AutoReset left
			// at its default of true, keeps firing. The first run therefore comes 300000 ms (five
			// minutes) after construction.
			_systemInfoTransmissionTimer = new Timer(TimeSpan.FromMinutes(5).TotalMilliseconds);
			_systemInfoTransmissionTimer.Elapsed += (sender, args) => { HandleTransmission(); };
			_systemInfoTransmissionTimer.Start();
		}

		#endregion
		/// <summary>
		/// Runs one full reporting cycle. The timer calls it, and because it is public, other code
		/// can call it too.
		/// </summary>
		public void HandleTransmission()
		{
			try
			{
				// On a running System.Timers.Timer, setting Interval restarts the countdown. So
				// after the first five-minute run, the next one comes one day after this line
				// executes. Later cycles set the same value again, which changes nothing.
				_systemInfoTransmissionTimer.Interval = TimeSpan.FromDays(1).TotalMilliseconds;
				_log.Info(m => m("SystemInformationTransmitter gestartet."));
				// The snapshot is built inside the outer try but outside any per-step handler. If
				// building it throws, the catch below logs the error and none of the steps in this
				// cycle run.
				var systemInfo = CreateSystemInfo();

				// The steps run strictly in this order on the same thread. PrepareDatabases
				// finishes before the backup information is sent.
				TransmitMissingAcceptanceProtocols();
				TransmitBasicSystemInformation(systemInfo);
				TransmitEmptyDbNameUsage();
				TransmitSqlServerDnsResolveError();
				TransmitOldLicenses();
				PrepareDatabases();
				TransmitSqlBackupInformations();
				TransmitDifferingSellezoIds();
				TransmitBackupUpdateReadyStatus();
				ArchiveAndTransmitTseData();
				TransmitAvailableUpdates();
				TransmitEmailAddresses();
			}
			catch (Exception ex)
			{
				_log.Error("Error in HandleTransmission", ex);
			}
		}

		private void TransmitEmailAddresses()
		{
			try
			{
				// All three addresses are sent as returned. There is no check for null or empty
				// values, so blank addresses are transmitted as well.
				var sellezoEmail = _queryProcessor.Process(new GetEmailQuery());
				var techEmail = _queryProcessor.Process(new GetTechEmailQuery());
				var updatesEmail = _queryProcessor.Process(new GetUpdatesEmailQuery());

				var customerEmails = new CustomerEmails
				{
					SellezoId = _evsaNex.SellezoId,
					OsaId = _evsaNex.OsaId,
					Emails = new List<Tuple<string, EmailType>>
					{
						new(sellezoEmail, EmailType.Sellezo),
						new(techEmail, EmailType.Technical),
						new(updatesEmail, EmailType.Updates)
					}
				};
				_onlineLicenseService.TransmitCustomerEmailAddresses(customerEmails);
			}
			catch (Exception ex)
			{
				_log.Error("Error in TransmitEmailAddresses", ex);
			}
		}

		private void TransmitAvailableUpdates()
		{
			try
			{
				// Null means nothing is sent. An empty collection is not filtered out: it
				// serializes to "[]" and is transmitted.
				var availableUpdates = _setupProvider.GetAvailableUpdateForActiveClients(); 
				if (availableUpdates == null)
				{
					return;

				}
				var updates = JsonConvert.SerializeObject(availableUpdates);
				var ip = ServiceAddresses.GetConfiguredIp();
				var availableUpdatesInfo = new AvailableUpdatesInfo()
				{
					OsaId = _evsaNex.OsaId,
					SellezoId = _evsaNex.SellezoId,
					Updates = updates,
					Ip = ip
				};
				_onlineLicenseService.TransmitAvailableUpdatesInfo(availableUpdatesInfo);
			}
			catch(Exception ex)
			{
				_log.Error("Error in TransmitAvailableUpdates", ex);
			}
		}

		private void ArchiveAndTransmitTseData()
		{
			try
			{
				// The archive runs on every cycle, but protocols are sent only when it returns at
				// least one entry. Failures here are logged as warnings, not errors.
				var updates = _tseClient.ArchiveTseData();

				if (updates != null && updates.Any())
				{
					_onlineLicenseService.TransmitTseArchiveProtocols(updates);
				}
			}
			catch (Exception e)
			{
				_log.Warn($"Error in {nameof(ArchiveAndTransmitTseData)}", e);
			}
		}

		private void TransmitBackupUpdateReadyStatus()
		{
			try
			{
				// The readiness status is forwarded unchanged; this method does not inspect it.
				var status = _sqlMaintenanceFunctions.CheckDatabasesUpdateReady();
				_onlineLicenseService.TransmitBackupUpdateReadyStatus(status);
			}
			catch (Exception e)
			{
				_log.Warn($"Fehler in {nameof(TransmitBackupUpdateReadyStatus)}", e);
			}
		}

		private void TransmitDifferingSellezoIds()
		{
			try
			{
				// Reported only when the configured SellezoId differs from the generated one.
				if (_evsaNex.SellezoId != _evsaNex.GeneratedSellezoId)
				{
					var differingIds = new DifferingSellezoIds
					{
						CurrentSellezoId = _evsaNex.SellezoId,
						GeneratedSellezoId = _evsaNex.GeneratedSellezoId,
						OsaId = _evsaNex.OsaId
					};
					_onlineLicenseService.TransmitDifferingSellezoIds(differingIds);
				}
			}
			catch (Exception e)
			{
				_log.Warn("Error in TransmitDifferingSellezoIds", e);
			}
		}

		private void TransmitSqlBackupInformations()
		{
			try
			{
				_sqlMaintenanceFunctions.SendSqlDatabaseBackupInformationsToOls();
			}
			catch(Exception ex)
			{
				_log.Error(m => m("Fehler beim Senden der Backupinformationen ans Ols\n{0}", ex.Message), ex);
			}
		}

		private void PrepareDatabases()
		{
			try
			{
				_maintenanceWorker.PrepareDatabases();
			}
			catch (Exception ex)
			{
				_log.Error(m => m("Fehler beim Prüfen der Datenbank-Wiederherstellungsmodelle.\n{0}", ex.Message), ex);
			}
		}

		private void TransmitOldLicenses()
		{
			try
			{
				_licenseConverter.ConvertLicenses();
			}
			catch (Exception ex)
			{
				_log.Error(m => m("Fehler beim Senden der alten Lizenzen.\n{0}", ex.Message), ex);
			}
		}

		#region TransmitMissingAcceptanceProtocols

		private void TransmitMissingAcceptanceProtocols()
		{
			try
			{
				// ToArray runs the query once, so the Any and Count calls below do not enumerate
				// it again.
				var protocols = _queryProcessor.Process(new GetAllAcceptanceProtocolsQuery()).ToArray();
				
				if (!protocols.Any())
					return;

				_log.Info(m => m("{0} Lokal gespeicherte Abnahmeprotokolle werden übertragen.", protocols.Count()));
				
				foreach (var protocol in protocols)
				{
					// Each stored protocol is stamped with the current OsaId and SellezoId just
					// before it is sent.
					protocol.osaSellezoIds = new OsaSellezoDto(_evsaNex.OsaId, _evsaNex.SellezoId);
					_onlineLicenseService.TransmitAcceptanceProtocol(protocol);
				}

				// Deletion is reached only when every protocol was transmitted without an
				// exception. If any send throws, the loop stops and nothing is deleted, so all
				// stored protocols are sent again in the next cycle, including those that already
				// went out.
				_commandProcessor.Process(new DeleteAllAcceptanceProtocolsCommand());
			}
			catch (Exception ex)
			{
				_log.Error(m => m("Fehler beim Senden der Abnahmeprotokolle.\n{0}", ex.Message), ex);
			}
		}

		#endregion

		/// <summary>
		/// Builds the snapshot once per cycle from four sources. It does not catch exceptions, so
		/// any failure in a source propagates to HandleTransmission.
		/// </summary>
		private CustomerBasicSystemInformationDto CreateSystemInfo()
		{
			var clients = GetClients();
			var sqlServerVersionInfos = GetSqlServerVersionInfos();
			var vxsInfos = GetVxsInfos(_evsaNex.OsaId);
			var customerConfiguredConnections = GetCustomerConfiguredConnections();
			var systemInfo = new CustomerBasicSystemInformationDto
			{
				OsaId = _evsaNex.OsaId,
				SellezoId = _evsaNex.SellezoId,
				Clients = clients,
				SqlServerInfos = sqlServerVersionInfos,
				VxsInfos = vxsInfos,
				CustomerConfiguredConnections = customerConfiguredConnections
			};

			// ClientsHash is the SHA-1 of the UTF-8 JSON of the client-name list, written as 40
			// uppercase hex characters (20 bytes, 2 each). Because the JSON keeps the list's
			// order, the same names in a different order give a different hash.
			var hashString = GetHashString(GetHash(JsonConvert.SerializeObject(systemInfo.Clients)));
			systemInfo.ClientsHash = hashString;
			return systemInfo;
		}

		private IReadOnlyList<CustomerConfiguredConnection> GetCustomerConfiguredConnections()
		{
			// ToDictionary throws if two SELLEZO connection types share an ApplicationId. That
			// exception reaches CreateSystemInfo and aborts the whole cycle.
			var sellezoConnectionType = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().Execute(x => x.GetConnectionTypes())
				.Where(x => x.Kind == Kind.SellezoConnectionType)
				.ToDictionary(x => x.ApplicationId, x => x);

			// Only default connections whose application has an SELLEZO connection type are reported.
			var connections = ConnectionInfoServiceAdminClientChannelFactory
				.CreateChannel()
				.Execute(x => x.GetConnections())
				.Where(x => x.IsDefault)
				.ToArray()
				.Where(x => sellezoConnectionType.ContainsKey(x.ApplicationId))
				.ToArray()
				.Select(x =>
				{
					// This lookup cannot miss, because the Where above kept only connections whose
					// ApplicationId is a key.
					var connectionType = sellezoConnectionType[x.ApplicationId];
					// The builder parses the stored string once. Its DataSource and InitialCatalog
					// fill the reported fields, and its normalized form is used to open the
					// connection.
					var builder = new SqlConnectionStringBuilder { ConnectionString = x.ConnectionString };
					var machineName = string.Empty;
					try
					{
						using (var connection = new SqlConnection(builder.ToString()))
						{
							// Dapper opens the closed connection for the query. If the server
							// cannot be reached or the query fails, the error is logged,
							// machineName stays empty and the connection is still reported.
							machineName = connection.QueryFirst<string>("Select SERVERPROPERTY('MachineName')");
						}
					}
					catch (Exception ex)
					{
						_log.Error(m => m(ex.Message), ex);
					}

					// These two queries are outside the try block. An exception here escapes the
					// Select, and because ToList evaluates eagerly, it aborts CreateSystemInfo.
					var lastBackupDate = _queryProcessor.Process(new GetLastBackupDateQuery(x.ConnectionString));
					var databaseSize = _queryProcessor.Process(new GetDatabaseSizeQuery(x.ConnectionString));

					return new CustomerConfiguredConnection
					{
						ConnectionType = connectionType.Name,
						ConnectionName = x.Name,
						MachineName = machineName,
						SqlServerDataSource = builder.DataSource,
						DatabaseName = builder.InitialCatalog ?? string.Empty,
						LastBackupDate = lastBackupDate,
						DatabaseSize = databaseSize
					};
				}).ToList();

			return connections;
		}

		private VxsInfos GetVxsInfos(Guid evsaNexOsaId)
		{
			var vxsInfos = _queryProcessor.Process(new GetVxsInformationsQuery(evsaNexOsaId));
			return vxsInfos;
		}

		private IEnumerable<SqlServerVersionInfos> GetSqlServerVersionInfos()
		{
			var sqlServerVersionInfos = _queryProcessor.Process(new GetSqlServerVersionInformationsQuery());
			return sqlServerVersionInfos;
		}

		private IEnumerable<string> GetClients()
		{
			var clients = _queryProcessor.Process(new GetClientNamesQuery());
			return clients;
		}

		/// <summary>
		/// Returns the 20-byte SHA-1 digest of the string's UTF-8 bytes.
		/// </summary>
		private static IEnumerable<byte> GetHash(string inputString)
		{
			var sha1 = System.Security.Cryptography.SHA1.Create();
			var bytes = Encoding.UTF8.GetBytes(inputString);

			return sha1.ComputeHash(bytes);
		}

		private static string GetHashString(IEnumerable<byte> hashBytes)
		{
			var sb = new StringBuilder();
			foreach (var hashPart in hashBytes)
			{
				// Each byte becomes exactly two uppercase hex digits. For example, 10 becomes "0A"
				// and 255 becomes "FF", so the output length is twice the byte count.
				sb.Append(hashPart.ToString("X2"));
			}
			return sb.ToString();
		}

		private void TransmitBasicSystemInformation(CustomerBasicSystemInformationDto systemInfo)
		{
			try
			{
				// The service reports success as a bool. A false result is only logged at debug
				// level, and no retry happens before the next daily cycle.
				if (_onlineLicenseService.TransmitBasicSystemInformation(systemInfo))
				{
					_log.Debug(m => m("Das Senden der Systeminformationen war erfolgreich."));
				}
				else
				{
					_log.Debug(m => m("Fehler beim Senden der Systeminformationen."));
				}
			}
			catch (Exception ex)
			{
				_log.Error(m => m("Fehler beim Senden der Systeminformationen.\n{0}", ex.Message), ex);
			}
		}

		private void TransmitEmptyDbNameUsage()
		{
			try
			{
				var dbName = _queryProcessor.Process(new GetSellezoDatabaseNameQuery());
				// Null, empty and whitespace-only names all count as empty. A report is sent only
				// in that case.
				var emptyDbNameIndicator = string.IsNullOrWhiteSpace(dbName);

				if (!emptyDbNameIndicator)
					return;

				var emptyDbNameInfo = new EmptyDatebaseNameInfo
				{
					SellezoId = _evsaNex.SellezoId,
					OsaId = _evsaNex.OsaId,
					MachineName = Dns.GetHostName()
				};

				_onlineLicenseService.TransmitEmptyDatabaseNameInfo(emptyDbNameInfo);
				_log.Trace(m => m("Name der SELLEZO Datenbank ist ein Leerstring. Information wurde an OLS gesendet."));
			}
			catch(Exception ex)
			{
				_log.Error(m => m("Fehler beim Senden der Systeminformationen.\n{0}", ex.Message), ex);
			}
		}

		private void TransmitSqlServerDnsResolveError()
		{
			try
			{
				// This list differs from the one built in GetCustomerConfiguredConnections: it
				// keeps non-default connections too, and duplicate ApplicationIds do not throw
				// here.
				var sellezoConnectionType = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().Execute(x => x.GetConnectionTypes())
					.Where(x => x.Kind == Kind.SellezoConnectionType)
					.Select(k => k.ApplicationId)
					.ToList();

				var connections = ConnectionInfoServiceAdminClientChannelFactory
					.CreateChannel()
					.Execute(x => x.GetConnections())
					.Where(b => sellezoConnectionType.Contains(b.ApplicationId))
					.ToList();

				var currentSqlServerName = _queryProcessor.Process(new GetSellezoSqlServerNameQuery());
				var builder = new SqlConnectionStringBuilder { DataSource = currentSqlServerName };

				// Adds the SELLEZO database server itself so it is checked alongside the configured
				// connections. Only its DataSource is set.
				connections.Add(new ConnectionInfo("SELLEZO", 184000, builder.ConnectionString, false));

				// Each DataSource is reduced to its host by cutting at the first backslash. For
				// example, "sqlhost\INST1" becomes "sqlhost", and "sqlhost" stays as it is.
				// Distinct is case-sensitive, so "SQLHOST" and "sqlhost" are both resolved.
				foreach (var sqlServerName in connections
					         .Select(ci =>
					         {
						         var tempBuilder = new SqlConnectionStringBuilder(ci.ConnectionString);
						         var dataSource = tempBuilder.DataSource;
						         if (!dataSource.Contains("\\"))
							         return dataSource;

						         return dataSource.Substring(0,
							         dataSource.IndexOf("\\", StringComparison.InvariantCulture));
					         })
					         .Distinct()
					         .ToArray())
				{
					try
					{
						// Any exception from resolution counts as a failure, and one report is
						// sent per unresolved host. If sending that report throws, the error
						// reaches the outer catch and the remaining hosts are skipped for this
						// cycle.
						_ = Dns.GetHostEntry(sqlServerName);
					}
					catch
					{
						var resolveError = new SqlServerDnsResolveFailtureInfo
						{
							SellezoId = _evsaNex.SellezoId,
							OsaId = _evsaNex.OsaId,
							MachineName = Dns.GetHostName(),
							SqlServerName = sqlServerName
						};

						_onlineLicenseService.TransmitSqlServerDnsResolveError(resolveError);
						_log.Trace(m => m("Fehler beim Versuch den SQL Server Namen per DNS aufzulösen. Information wurde an OLS gesendet."));
					}
				}
			}
			catch (Exception ex)
			{
				_log.Error(m => m("Fehler beim Senden der Systeminformationen.\n{0}", ex.Message), ex);
			}
		}

		#region Fields

		private readonly ILog _log;

		/// <summary>
		/// Both connection queries go through this property. Each one creates a new channel from
		/// the single shared factory.
		/// </summary>
		private ChannelFactory<IConnectionInfoServiceAdminClient> ConnectionInfoServiceAdminClientChannelFactory => _connectionInfoServiceAdminClientChannelFactory.Value;
		/// <summary>
		/// Lazy&lt;T&gt; with its default thread-safety mode builds the factory once, on first use,
		/// even if the timer thread and another caller reach it at the same time.
		/// </summary>
		private readonly Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>> _connectionInfoServiceAdminClientChannelFactory
			= new Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>>(() =>
				ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient));

		private readonly IQueryProcessor _queryProcessor;
		private readonly ICommandProcessor _commandProcessor;
		private readonly IEvsaNex _evsaNex;
		private readonly IOnlineLicenseServiceSellezo _onlineLicenseService;
		/// <summary>
		/// Started in the constructor and retimed to one day on each cycle. It is never stopped.
		/// </summary>
		private readonly Timer _systemInfoTransmissionTimer;
		private readonly ILicenseConverter _licenseConverter;
		private readonly IMaintenanceWorker _maintenanceWorker;
		private readonly ISqlMaintenanceFunctions _sqlMaintenanceFunctions;
		private readonly ITseClient _tseClient;
		private readonly ISetupProvider _setupProvider;

		#endregion
	}

}
