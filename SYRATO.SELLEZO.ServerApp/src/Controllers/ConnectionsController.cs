/*
 * Serves the connections admin page. It lists, loads, saves, deletes and sets defaults for stored
 * connections through the connection-info admin service, and runs database checks, backups, size
 * queries and last-backup queries through IServerAppToServerSvc. Database connections are parsed
 * with SqlConnectionStringBuilder into separate fields for the page, and GetConnectionString turns
 * the page's fields back into a connection string, filling in the stored password when none is
 * sent. Check and backup work can run on background tasks and reports its progress to every client
 * of ManagementServiceHub. Each controller instance builds its channel factory on first use and
 * aborts it in Dispose.
 */
namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using SYRATO.ConnectionInfoServiceShared.DataContracts;
    using SYRATO.ConnectionInfoServiceShared.OperationContracts;
    using SYRATO.SELLEZO.ServerApp_.Attributes;
    using SYRATO.SELLEZO.ServerApp_.Extensions;
    using SYRATO.SELLEZO.ServerApp_.Helper;
    using SYRATO.SELLEZO.ServerApp_.Hubs;
    using SYRATO.SELLEZO.ServerApp_.Models;
    using SYRATO.SELLEZO.ServerApp_.ViewModels;
    using Microsoft.AspNet.SignalR;
    using Kind = SYRATO.ConnectionInfoServiceShared.DataContracts.Kind;
    using SYRATO.SELLEZO.OperationContracts_.Server;
    using SYRATO.SELLEZO.Communication_;

    /// <summary>
    /// Authorize on the class applies to every action, so each one requires an authenticated user.
    /// </summary>
    [NoCache]
    [System.Web.Mvc.Authorize]
    public class ConnectionsController : SyratoBaseController
    {
        /// <summary>
        /// Injected service that the SQL maintenance, backup, check, size and VCS calls go through;
        /// the controller never opens SQL connections itself.
        /// </summary>
        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        /// <summary>
        /// A hub context rather than a hub instance, so the controller, including its background
        /// tasks, can push messages to all connected clients without a hub call in progress.
        /// </summary>
        private readonly IHubContext _hub;
        private readonly Common.Logging.ILog _log;

        /// <summary>
        /// Reading this property creates the factory on first access; actions call CreateChannel on
        /// it for each service call, sometimes twice in one request.
        /// </summary>
        private ChannelFactory<IConnectionInfoServiceAdminClient> ConnectionInfoServiceAdminClientChannelFactory => this._connectionInfoServiceAdminClientChannelFactory.Value;

        // The channels are not closed one by one: closing the factory at the end of the request closes them all,
        // so no session to the connection-info service stays open.
        protected override void Dispose(bool disposing)
        {
            // Checking IsValueCreated means actions that never used the service do not build a
            // factory just to abort it.
            if (disposing && _connectionInfoServiceAdminClientChannelFactory.IsValueCreated)
                _connectionInfoServiceAdminClientChannelFactory.Value.Abort();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The factory is built lazily, so actions that only use _serverAppToServerSvc never create
        /// a pipe factory; Lazy's default mode builds it at most once per controller instance.
        /// </summary>
        private readonly Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>> _connectionInfoServiceAdminClientChannelFactory
            = new Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>>(() => ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient));

        public ConnectionsController(IServerAppToServerSvc serverAppToServerSvc)
        {
            this._serverAppToServerSvc = serverAppToServerSvc;
            this._hub = GlobalHost.ConnectionManager.GetHubContext<ManagementServiceHub>();
            this._log = Common.Logging.LogManager.GetLogger<ConnectionsController>();
        }

        /// <summary>
        /// A blank or whitespace-only connection parameter leaves ViewBag.Connection unset, so the
        /// view only sees a value when one was actually passed.
        /// </summary>
        public ActionResult Index(string connection = "")
        {
            // Eine URL ist, z. B. von einem anderen Server ohne KASSENSERVER-Installation angekommen:
            if (!string.IsNullOrWhiteSpace(connection))
                ViewBag.Connection = connection;

            return View();
        }

        [HttpPost]
        public ActionResult GetConnectionsForTree()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Keyed by ApplicationId so each connection can find its type; ToDictionary throws
                // if the service returns two types with the same ApplicationId.
                Dictionary<int, ConnectionType> connectionTypes = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnectionTypes().ToDictionary(x => x.ApplicationId, y => y);

                // Connections whose ApplicationId has no known type are dropped here, which lets
                // the later connectionTypes[appId] lookups rely on the key being present.
                var connections = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnections().ToArray().Select(x => x).Where(x => connectionTypes.ContainsKey(x.ApplicationId)).ToArray();

                // Read once per request; both the exception list and BackupEnabled for every
                // database entry come from this one settings object.
                var settings = _serverAppToServerSvc.GetSqlMaintenanceSettings();

                // When no database exceptions are configured, DatabaseExceptions is null and the
                // null-conditional passes null on instead of an empty list.
                var exceptions = BackupExceptionLoader.GetExceptions(_serverAppToServerSvc.GetAllConfiguredDatabases().ToList(), settings.DatabaseExceptions?.ToList());

                // One tree node per application id: the result selector turns each group into a
                // parent node whose children are that application's connections.
                var connectionViewModels = connections.GroupBy(x => x.ApplicationId, (appId, connInfos) =>
                {
                    // Reuses the group if it already is an array, otherwise materializes it once,
                    // so the count and the projection below do not enumerate twice.
                    var connInfosArr = connInfos as ConnectionInfo[] ?? connInfos.ToArray();

                    //generate viewmodels for all the connections
                    var connectionViewModelArr = connInfosArr.Select(conn =>
                    {
                        var connectionType = connectionTypes[appId];
                        switch (connectionType.Kind)
                        {
                            case Kind.Database:
                                //every dictionary element has its own SqlCOnnectionStringBuilder
                                var conStrBuilder = new SqlConnectionStringBuilder {ConnectionString = conn.ConnectionString};

                                // DataSource has the form HOST or HOST\INSTANCE; for example
                                // "SRV01\SQLEXPRESS" gives host SRV01 and instance SQLEXPRESS,
                                // while "SRV01" gives one element and leaves the instance empty.
                                string[] serverNameArray = conStrBuilder.DataSource.Split(new char[] { '\\' });
                                string hostName = serverNameArray[0];
                                string instanceName = string.Empty;
                                // Only a split into exactly two parts sets the instance; any other
                                // count leaves it empty.
                                if (serverNameArray.Length == 2)
                                {
                                    instanceName = serverNameArray[1];
                                }

                                // The database name must match exactly, ignoring case, but host
                                // and instance only need to be contained in the exception's
                                // values. For example, host "srv" matches an exception for
                                // "SRV01", and an empty instance matches every instance.
                                bool noBackup = exceptions.Any(x => x.DatabaseName.ToLower() == conStrBuilder.InitialCatalog.ToLower() &&
                                    x.Hostname.ToLower().Contains(hostName.ToLower()) &&
                                    x.Instance.ToLower().Contains(instanceName.ToLower()) &&
                                    x.MakeBackup);

                                var backupEnabled = settings.BackupEnabled;
                                var nameAppendix = string.Empty;

                                // The warning suffix is added to the display text only when the
                                // exception search found no matching entry and backups are enabled
                                // in the maintenance settings.
                                if(!noBackup && backupEnabled)
                                {
                                    nameAppendix = " (Kein Backup eingerichtet!)";
                                }

                                // Password is always sent empty, so the stored password is never
                                // returned to the page; the database fields come from the parsed
                                // connection string.
                                return new
                                {
                                    selectedClass = conn.IsDefault ? "fa fa-check " : string.Empty,
                                    text = conn.Name + nameAppendix,
                                    Name = conn.Name,
                                    connectionApplicationId = conn.ApplicationId,
                                    connectionTypeName = connectionType.Name,
                                    ConnectionType = connectionType,
                                    Server = conStrBuilder.DataSource,
                                    Password = string.Empty,
                                    Username = conStrBuilder.UserID,
                                    IsWinAuth = conStrBuilder.IntegratedSecurity,
                                    Database = conStrBuilder.InitialCatalog,
                                    providerName = string.Empty,
                                    initialCatalog = string.Empty,
                                    ServiceAddress = string.Empty
                                };
                            case Kind.Service:
                                // For services the whole stored connection string is the address,
                                // so it goes into both providerName and ServiceAddress and the
                                // database fields stay empty.
                                return new
                                {
                                    selectedClass = conn.IsDefault ? "fa fa-check" : string.Empty,
                                    text = conn.Name,
                                    Name = conn.Name,
                                    connectionApplicationId = conn.ApplicationId,
                                    connectionTypeName = connectionType.Name,
                                    ConnectionType = connectionType,
                                    Server = string.Empty,
                                    Password = string.Empty,
                                    Username = string.Empty,
                                    IsWinAuth = false,
                                    Database = string.Empty,
                                    providerName = conn.ConnectionString,
                                    initialCatalog = string.Empty,
                                    ServiceAddress = conn.ConnectionString
                                };
                            // Kinds other than Database and Service produce null, and this method
                            // keeps those null entries in the node list.
                            default:
                                return null;
                        }
                    });

                    // .. and associate them to the dictionary entry for application type
                    return new
                    {
                        text = connectionTypes[appId].Name,
                        expanded = false,
                        nodes = connectionViewModelArr.ToArray(),
                        tags = new[] { connInfosArr.Length.ToString() }
                    };
                }).OrderBy(x => x.text).ToArray();

                // return the result
                return Json(JsonResponseFactory.SuccessResponse(connectionViewModels));
            });
        }

        [HttpPost]
        public ActionResult GetConnections()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Unlike GetConnectionsForTree, connections are not filtered here, so the type
                // lookup inside the projection requires every connection's ApplicationId to have a
                // type.
                Dictionary<int, ConnectionType> connectionTypes = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnectionTypes().ToDictionary(x => x.ApplicationId, y => y);

                var connections = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnections();

                // One builder is shared by all items; this works because each Database item copies
                // its parsed fields into the anonymous object before the next item overwrites
                // ConnectionString.
                var conStrBuilder = new SqlConnectionStringBuilder();

                // The projection runs lazily and is executed by the final ToArray, one item at a
                // time.
                var data = connections.Select(conn =>
                {
                    var connectionType = connectionTypes[conn.ApplicationId];
                    switch (connectionType.Kind)
                    {
                        case Kind.Database:
                            conStrBuilder.ConnectionString = conn.ConnectionString;
                            // The Provider property holds the initial catalog, and Password is
                            // always empty so stored passwords never leave the server.
                            return new
                            {
                                IsDefault = conn.IsDefault,
                                Name = conn.Name,
                                ConnectionApplicationId = conn.ApplicationId,
                                ApplicationName = connectionType.Name,
                                Type = connectionType,
                                DataSource = conStrBuilder.DataSource,
                                Password = string.Empty,
                                UserId = conStrBuilder.UserID,
                                IntegratedSecurity = conStrBuilder.IntegratedSecurity,
                                Provider = conStrBuilder.InitialCatalog,
                                ProviderName = string.Empty
                            };
                        case Kind.Service:
                            return new
                            {
                                IsDefault = conn.IsDefault,
                                Name = conn.Name,
                                ConnectionApplicationId = conn.ApplicationId,
                                ApplicationName = connectionType.Name,
                                Type = connectionType,
                                DataSource = string.Empty,
                                Password = string.Empty,
                                UserId = string.Empty,
                                IntegratedSecurity = false,
                                Provider = string.Empty,
                                ProviderName = conn.ConnectionString
                            };
                        default:
                            return null;
                    }
                }).Where(x => x != null).OrderBy(c => c.ApplicationName).ThenBy(c => c.Name).ToArray();

                return Json(JsonResponseFactory.SuccessResponse(data));
            });
        }

        [HttpPost, Route("Connections/GetConnection/{connectionName}")]
        public JsonResult GetConnection(string connectionName)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The connection's string is parsed as SQL, so this action is meant for database
                // connections.
                var connection = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnectionByName(connectionName);
                var conStrBuilder = new SqlConnectionStringBuilder(connection.ConnectionString);
                var connectionInfo = new
                {
                    connection.Name,
                    connection.ApplicationId,
                    conStrBuilder.DataSource,
                    Password = string.Empty,
                    conStrBuilder.UserID,
                    conStrBuilder.IntegratedSecurity,
                    conStrBuilder.InitialCatalog,
                    Items = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel()
                        .GetSqlDatabases(conStrBuilder.ConnectionString)
                        .Select(x => new { DisplayValue = x, DataValue = x }).ToArray()
                };
                return Json(JsonResponseFactory.SuccessResponse(connectionInfo));
            });
        }

        /// <summary>
        /// Update the Description of a VCS Company.
        /// </summary>
        /// <param name="vcsCompanyDescriptionChangeViewModel">represents a description of a VCS database</param>
        /// <returns>
        /// Success or not.
        /// </returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult UpdateVcsCompanyDescription(VcsCompanyDescriptionChangeViewModel vcsCompanyDescriptionChangeViewModel)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The view model is passed where a ConnectionInfoViewModel is expected, so the
                // server, database and login fields of the page, plus the stored password when
                // none is sent, determine which database is updated.
                string connectionString = GetConnectionString(vcsCompanyDescriptionChangeViewModel);

                SYRATO.SELLEZO.SharedContracts_.DataContracts.VcsCompanyDescription vcsCompanyDescription =
                    new SYRATO.SELLEZO.SharedContracts_.DataContracts.VcsCompanyDescription
                    {
                        CompanyDescription = vcsCompanyDescriptionChangeViewModel.Description,
                        PostalCode = vcsCompanyDescriptionChangeViewModel.PostalCode,
                        Street = vcsCompanyDescriptionChangeViewModel.Street,
                        City = vcsCompanyDescriptionChangeViewModel.City,
                        OsaId = vcsCompanyDescriptionChangeViewModel.OsaId
                    };

                // The inner catch turns a failing update into an error response with the German
                // prefix and the exception text, so only failures before this point, such as
                // building the connection string, reach TryExecute.
                try
                {
                    _serverAppToServerSvc.UpdateVcsCompanyDescription(connectionString, vcsCompanyDescription);
                }
                catch (Exception e)
                {
                    return Json(JsonResponseFactory.ErrorResponse("Fehler beim aktualisieren der VCS Mandantenbeschreibung." + e.Message));
                }
                
                return Json(JsonResponseFactory.SuccessResponse(true));
            });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult Save(ConnectionInfoViewModel connectionInfo)
        {
                return SharedControllerMethods.TryExecute(() =>
                {
                    string connectionString;
                    // The Kind chosen on the page decides the stored string: a built SQL
                    // connection string for databases, or the raw service address for services.
                    switch (connectionInfo.ConnectionType)
                    {
                        case Kind.Database:
                            connectionString = GetConnectionString(connectionInfo);
                            break;
                        case Kind.Service:
                            connectionString = connectionInfo.ServiceAddress;
                            break;
                        default:
                            // Without a known kind, nothing is saved and an error response is
                            // returned immediately.
                            return Json(JsonResponseFactory.ErrorResponse("Der Verbindungstyp wurde nicht angegeben."));
                    }

                    // The service returns null when it does not produce a saved connection; that
                    // result decides the true or false payload below.
                    var connInfo = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().AddOrUpdateConnection(new ConnectionBase { Name = connectionInfo.Name, ConnectionString = connectionString, ApplicationId = connectionInfo.ApplicationId });

                    // Runs after the save and whether or not it returned a connection; for
                    // database connections the same connection string is also passed to the SQL
                    // maintenance exception list.
                    if(connectionInfo.ConnectionType == Kind.Database)
                    {
                        _serverAppToServerSvc.AddDatabaseToSqlMaintenanceExceptions(connectionString);
                    }

                    // Both branches are success responses; only the payload tells the page whether
                    // the service returned a connection.
                    if (connInfo != null)
                    {
                        return Json(JsonResponseFactory.SuccessResponse(true));
                    }
                    else
                    {
                        return Json(JsonResponseFactory.SuccessResponse(false));
                    }
                });                
            
        }

        [HttpPost]
        public JsonResult RestartSqlMaintenanceWorker()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                _serverAppToServerSvc.RestartSqlMaintenanceWorker();
                return Json(JsonResponseFactory.SuccessResponse(true));
            });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult GetDbInfo(ConnectionInfoViewModel connectionInfo)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Builds the connection string the same way as Save, so a SQL login sent without a
                // password is checked with the stored one.
                var connectionString = GetConnectionString(connectionInfo);

                // A missing backup date stays null because of the null-conditional; the size is
                // formatted with the invariant culture so it always uses a decimal point, whatever
                // the server's culture is.
                var info = new
                {
                    lastBackupDate = _serverAppToServerSvc.GetLastBackupDate(connectionString)?.ToString(),
                    size = _serverAppToServerSvc.GetDatabaseSize(connectionString).ToString(System.Globalization.CultureInfo.InvariantCulture),
                };

                return Json(JsonResponseFactory.SuccessResponse(info));
            });
        }

        /// <summary>
        /// Shared by every action that receives a ConnectionInfoViewModel, so they all build
        /// connection strings by the same rules.
        /// </summary>
        private static string GetConnectionString(ConnectionInfoViewModel connectionInfo)
        {
            var conStrBuilder = new SqlConnectionStringBuilder();
            conStrBuilder.DataSource = connectionInfo.Server;
            // The builder's string setters do not accept null, so a missing database or user is
            // stored as an empty value.
            conStrBuilder.InitialCatalog = connectionInfo.Database ?? string.Empty;
            conStrBuilder.IntegratedSecurity = connectionInfo.IsWinAuth;
            // With Windows authentication the page sends neither user nor password (its fields are disabled).
            conStrBuilder.UserID = connectionInfo.Username ?? string.Empty;
            // An empty password for a SQL login is replaced with the password stored under the
            // connection's name.
            conStrBuilder.Password = SentOrStoredPassword(connectionInfo);

            //get the connection string from the connection string builder
            return conStrBuilder.ConnectionString;
        }

        // The page never gets a stored password back: a SQL login sent without one keeps the password stored under its name.
        // Its own channel factory: a backup still reads it after the request, when the controller's factory is closed.
        internal static string SentOrStoredPassword(ConnectionInfoViewModel connectionInfo)
        {
            // Returns the sent password when one is given or when Windows authentication is used.
            // For example, Name "Main" with an empty password and IsWinAuth false reads the stored
            // connection "Main" and returns the Password parsed from its connection string.
            if (!string.IsNullOrEmpty(connectionInfo.Password) || connectionInfo.IsWinAuth)
                return connectionInfo.Password ?? string.Empty;
            var factory = ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient);
            try
            {
                return new SqlConnectionStringBuilder(factory.CreateChannel().Execute(x => x.GetConnectionByName(connectionInfo.Name)).ConnectionString).Password;
            }
            finally
            {
                // Aborted in finally so the separate factory is released whether the lookup
                // succeeds or throws.
                factory.Abort();
            }
        }

        //switch the service address / connection string from on connection information to another (only one default is possible)
        [HttpPost]
        public JsonResult SetAsDefault(string connectionName)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The service performs the switch; its return value is passed to the page
                // unchanged.
                var defaultconn = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().SetAsDefaultConnection(connectionName);
                return Json(JsonResponseFactory.SuccessResponse(defaultconn));
            });
        }

        [HttpPost]
        public JsonResult GetConnectionTypes()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The raw ConnectionType objects are returned, so the page sees the same Kind and
                // ApplicationId values used by Save.
                var result = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetConnectionTypes();
                return Json(JsonResponseFactory.SuccessResponse(result));
            });
        }

        [HttpPost]
        public JsonResult GetSqlServers()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var data = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetSqlServer().Select(x =>
                {
                    // Produces the same HOST\INSTANCE form that GetConnectionsForTree splits; for
                    // example "SRV01" with instance "SQLEXPRESS" becomes "SRV01\SQLEXPRESS", and
                    // an empty instance gives just "SRV01".
                    var serverAndInstance = x.InstanceName != string.Empty ? $@"{x.ServerName}\{x.InstanceName}" : x.ServerName;
                    // Text and value are identical, so the selected entry can be used directly as
                    // the server field.
                    return new { text = serverAndInstance, value = serverAndInstance };
                }).ToArray();

                return Json(JsonResponseFactory.SuccessResponse(data));
            });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult GetDatabases(ConnectionInfoViewModel connectionInfo)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Lets the page list databases before a connection is saved, using the server and
                // login from the form, or the stored password when none is sent.
                var connectionString = GetConnectionString(connectionInfo);
                var data =
                    ConnectionInfoServiceAdminClientChannelFactory.CreateChannel()
                        .GetSqlDatabases(connectionString)
                        .Select(x => new { text = x, value = x })
                        .ToArray();
                return Json(JsonResponseFactory.SuccessResponse(data));
            });
        }

        [HttpPost]
        public JsonResult DeleteConnection(string connectionName)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The service's boolean result is only passed on as the payload; a false result is
                // still a success response.
                var result = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().DeleteConnection(connectionName);
                if (result)
                {
                    return Json(JsonResponseFactory.SuccessResponse(true));
                }
                else
                {
                    return Json(JsonResponseFactory.SuccessResponse(false));
                }
            });
        }

        [HttpPost]
        public JsonResult RestartDatabaseRelatedServices()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Called in this order; if the first call throws, the second one is not made.
                _serverAppToServerSvc.RestartSqlMaintenanceWorkerWithoutPrepare();
                _serverAppToServerSvc.RefreshUseOldLicenseMethodBool();
                return Json(JsonResponseFactory.SuccessResponse(string.Empty));
            });
        }

        /// <summary>
        /// Liefert eine JSON-VM mit alle SQL Datebanken der Default-Connection
        /// </summary>
        [HttpPost]
        public JsonResult GetSqlDatabases()
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // The default connection string is requested with the fixed argument 9000; its
                // database list is sorted alphabetically before being mapped to text/value pairs.
                var connectionString = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000);
                var data = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetSqlDatabases(connectionString).OrderBy(x => x).Select(x => new { text = x, value = x }).ToArray();
                return Json(JsonResponseFactory.SuccessResponse(data));
            });
        }

        [HttpPost]
        public JsonResult Backup(ConnectionInfoViewModel connectionInfo)
        {
            try
            {
                // The work is started and not awaited, so the success response only means the task
                // was scheduled; results reach the page through hub messages. The backup runs only
                // if the check succeeds.
                Task.Run(() =>
                {
                    var result = CheckDatabase(connectionInfo);
                    if (!result.Item1)
                    {
                        // On a failed check the tuple's message goes to every client, and the
                        // backup is skipped.
                        this._hub.Clients.All.CheckDatabaseFailed(result.Item2);
                        return;
                    }

                    var resultBackupDb = BackupDatabase(connectionInfo);
                    if (!resultBackupDb.Item1)
                    {
                        this._hub.Clients.All.BackupDatabaseFailed(resultBackupDb.Item2);
                        return;
                    }
                });

                return Json(JsonResponseFactory.SuccessResponse());
            }

            catch (Exception e)
            {
                // Only exceptions raised while scheduling the task reach this catch; failures
                // inside the task come back from CheckDatabase and BackupDatabase as tuples.
                return Json(JsonResponseFactory.ErrorResponse(e.Message));
            }
        }


        /// <summary>
        /// Returns (true, null) on success and (false, message) otherwise, and never throws, so the
        /// background task in Backup can branch on the flag alone.
        /// </summary>
        private (bool, string) CheckDatabase(ConnectionInfoViewModel connectionInfo)
        {
            try
            {
                var connectionString = GetConnectionString(connectionInfo);

                // Clients are told the check started before the service call, which can take a
                // long time for large databases.
                this._hub.Clients.All.CheckDatabaseStarted(connectionInfo.Database);

                //der Service-Aufruf
                var error = _serverAppToServerSvc.CheckDatabase(connectionString);
                //Client Meldung
                if (error == "OK")
                {
                    this._hub.Clients.All.CheckDatabaseSuccessfull(connectionInfo.Database);
                    return (true, null);
                }
                else
                {
                    //wenn der Datenbankcheck fehlgeschlagen ist
                    var message = connectionInfo.Database + " DBCC CHECKDB Ergebnis: " + error;
                    return (false, message);

                }
            }
            catch (EndpointNotFoundException)
            {
                //Ist die Message für den Benutzer
                var errorMessage = $"SELLEZO Dienst nicht erreichbar";
                // An unreachable service produces a fixed user message and is not logged, unlike
                // the general exception path below.
                return (false, errorMessage);
            }
            catch (Exception e)
            {
                this._log.Error(m => m("{0}: {1}", connectionInfo.Database, e.Message), e);

                var message = connectionInfo.Database + ": " + e.Message;

                //Die Message an den Client Controller
                return (false, message);

            }
        }

        /// <summary>
        /// Runs synchronously: the default connection's server and login are reused, and only
        /// InitialCatalog is replaced with the requested name.
        /// </summary>
        [HttpPost]
        public JsonResult CheckDatabaseByName(string databaseName)
        {
            try
            {
                var defaultConnectionString =
                    ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000);

                var conStrBuilder = new SqlConnectionStringBuilder(defaultConnectionString);
                conStrBuilder.InitialCatalog = databaseName;

                var result = this._serverAppToServerSvc.CheckDatabase(conStrBuilder.ConnectionString);

                //Die Message an den Client Controller
                var message = databaseName + " DBCC CHECKDB Ergebnis: " + result;
                // The check result is wrapped in a success response even when it is not "OK"; the
                // page has to read the message to tell the two apart.
                return Json(JsonResponseFactory.SuccessResponse(message));
            }
            catch (EndpointNotFoundException)
            {
                //Ist die Message für den Benutzer
                return Json(JsonResponseFactory.ErrorResponse($"SELLEZO Dienst nicht erreichbar"));
            }
            catch (Exception e)
            {
                this._log.Error(m => m("{0}: {1}", databaseName, e.Message), e);

                var message = databaseName + ": " + e.Message;

                //Die Message an den Client Controller
                return Json(JsonResponseFactory.ErrorResponse(message));
            }
        }

        /// <summary>
        /// Same contract as CheckDatabase: a tuple flag and message, with exceptions turned into
        /// messages instead of being thrown.
        /// </summary>
        private (bool, string) BackupDatabase(ConnectionInfoViewModel connectionInfo)
        {
            try
            {
                var connectionString = GetConnectionString(connectionInfo);

                // The size is read before the backup starts, and the same value is sent with both
                // the started and the successful message.
                var databaseSize = _serverAppToServerSvc.GetDatabaseSize(connectionString);

                this._hub.Clients.All.BackupDatabaseStarted(new { Database = connectionInfo.Database, Size = databaseSize });

                var error = _serverAppToServerSvc.BackupDatabase(connectionString);

                if (error == "OK")
                {
                    this._hub.Clients.All.BackupDatabaseSuccessfull(new { Database = connectionInfo.Database, Size = databaseSize });
                    return (true, null);
                }
                else
                {
                    // Unlike CheckDatabase, a failed backup returns the service's text without the
                    // database name in front.
                    var message = error;
                    return (false, message);
                }
            }
            catch (EndpointNotFoundException)
            {
                //Ist die Message für den Benutzer
                var errorMessage = $"SELLEZO Dienst nicht erreichbar";
                return (false, errorMessage);
            }
            catch (Exception exception)
            {
                var errorMessage = connectionInfo.Database + ": " + exception.Message;
                this._log.Error(m => m($"{errorMessage}"), exception);

                return (false, errorMessage);
            }
        }

        [HttpPost]
        public JsonResult BackupDatabaseByName(string databaseName)
        {
            try
            {

                // The backup runs on a task with LongRunning, which asks the scheduler for a
                // dedicated thread; the request does not wait for it.
                Task<string> backupTask = null;
                var defaultConnectionString =
                    ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000);
                var connectionStringBuilder = new SqlConnectionStringBuilder(defaultConnectionString);
                connectionStringBuilder.InitialCatalog = databaseName;
                backupTask = Task.Factory.StartNew(() =>
                {
                    //der Service-Aufruf
                    var result = _serverAppToServerSvc.BackupDatabase(connectionStringBuilder.ConnectionString);
                    return result;
                }, TaskCreationOptions.LongRunning);

                // When the backup finishes, every client receives the database name and the
                // service's result string.
                backupTask.ContinueWith(task =>
                {
                    //Client Meldung
                    return this._hub.Clients.All.BackupFinished(databaseName, task.Result);
                });

                // The size query runs on the request thread while the backup may already be
                // running, and the response carries the size so the page can show it at once.
                var databaseSize = _serverAppToServerSvc.GetDatabaseSize(connectionStringBuilder.ConnectionString);

                var resultObject = new
                {
                    DatabaseName = databaseName,
                    DatabaseSize = databaseSize
                };

                return Json(JsonResponseFactory.SuccessResponse(resultObject));
            }
            catch (EndpointNotFoundException)
            {
                //Ist die Message für den Benutzer
                return Json(JsonResponseFactory.ErrorResponse($"SELLEZO Dienst nicht erreichbar"));
            }
            catch (Exception e)
            {
                this._log.Error(m => m("{0}: {1}", databaseName, e.Message), e);

                var messageToClient = databaseName + ": " + e.Message;

                //Die Message an den Client Controller
                return Json(JsonResponseFactory.ErrorResponse(messageToClient));
            }
        }
        
        [HttpPost]
        public JsonResult GetLastBackupDate(ConnectionInfoViewModel connectionInfo)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var connectionString = GetConnectionString(connectionInfo);
                // The date is passed through as returned, so a database without a recorded backup
                // can produce a null payload.
                var lastBackupDate = _serverAppToServerSvc.GetLastBackupDate(connectionString);
                return Json(JsonResponseFactory.SuccessResponse(lastBackupDate));
            });
        }

        [HttpPost]
        public ActionResult GetDatabaseSize(ConnectionInfoViewModel connectionInfo)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                var connectionString = GetConnectionString(connectionInfo);
                var databaseSize = _serverAppToServerSvc.GetDatabaseSize(connectionString);
                return Json(JsonResponseFactory.SuccessResponse(databaseSize));
            });
        }

        /// <summary>
        /// Returns (true, null) when the database is not a VCS database or needs no reset; the
        /// reset check is only queried for VCS databases.
        /// </summary>
        private (bool, string) CheckCashTerminals(ConnectionInfoViewModel connectionInfo)
        {
            try
            {
                var connectionString = GetConnectionString(connectionInfo);

                if (_serverAppToServerSvc.IsVcsDatabase(connectionString))
                {
                    if (_serverAppToServerSvc.IsCashTerminalResetNeeded(connectionString))
                    {
                        var message = connectionInfo.Database + " benötigt einen Kassenabschluss!";
                        return (false, message);
                    }
                }
                
                return (true, null);
            }
            catch (EndpointNotFoundException)
            {
                //Ist die Message für den Benutzer
                var errorMessage = $"SELLEZO Dienst nicht erreichbar";
                return (false, errorMessage);
            }
            catch(Exception exception)
            {
                this._log.Error(m => m("{0}: {1}", connectionInfo.Database, exception.Message), exception);

                var message = connectionInfo.Database + ": " + exception.Message;

                //Die Message an den Client Controller
                return (false, message);

            }
        }

        /// <summary>
        /// Uses the default connection with the requested database name, and unlike
        /// CheckCashTerminals it queries both flags before combining them.
        /// </summary>
        [HttpPost]
        public JsonResult CheckCashTerminalsByName(string databaseName)
        {
            try
            {
                var defaultConnectionString =
                    ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000);
                var connectionStringBuilder = new SqlConnectionStringBuilder(defaultConnectionString);
                // A null name becomes an empty catalog, because the builder does not accept null
                // here.
                connectionStringBuilder.InitialCatalog = databaseName ?? string.Empty;
                var isVCSDatabase = _serverAppToServerSvc.IsVcsDatabase(connectionStringBuilder.ConnectionString);
                var isCashTerminalResetNeeded = _serverAppToServerSvc.IsCashTerminalResetNeeded(connectionStringBuilder.ConnectionString);

                // An error response is returned only when the database is a VCS database and needs
                // a cash terminal reset; every other combination is a success response with no
                // payload.
                if(isVCSDatabase && isCashTerminalResetNeeded)
                    return Json(JsonResponseFactory.ErrorResponse(databaseName + " benötigt einen Kassenabschluss!"), JsonRequestBehavior.AllowGet);

                return Json(JsonResponseFactory.SuccessResponse(), JsonRequestBehavior.AllowGet);
            }
            catch (EndpointNotFoundException)
            {
                //Ist die Message für den Benutzer
                return Json(JsonResponseFactory.ErrorResponse($"SELLEZO Dienst nicht erreichbar"));
            }
            catch (Exception exception)
            {
                // Any other failure is logged with the database name and sent to the page as an
                // error response.
                this._log.Error(m => m("{0}: {1}", databaseName, exception.Message), exception);

                var message = databaseName + ": " + exception.Message;

                //Die Message an den Client Controller
                return Json(JsonResponseFactory.ErrorResponse(message));
            }
        }
    }
}
