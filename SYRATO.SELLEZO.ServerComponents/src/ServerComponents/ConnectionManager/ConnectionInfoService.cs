/*
 * Acts as a WCF facade for connection information: each method forwards to the injected
 * server-side contract of the same shape and returns its result unchanged. Any exception is logged
 * with its details and replaced by a FaultException carrying only a generic German message, so
 * clients never receive the original exception. The one exception to this is
 * SetAsDefaultConnection, which turns a missing key into false. The class implements the server,
 * admin-client and client contracts, so one instance answers all three. Apart from the logger and
 * the delegate set in the constructor, it keeps no state.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Common.Logging;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;

namespace SYRATO.SELLEZO.ServerComponents_.ConnectionManager
{
  /// <summary>
  /// One shared instance serves concurrent calls, so the wrapped service has to cope with parallel
  /// access itself.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
  public class ConnectionInfoService : SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager.IConnectionInfoService, IConnectionInfoServiceAdminClient, IConnectionInfoServiceClient
  {
    /// <summary>
    /// Used only in catch blocks and for trace messages; it never affects a return value.
    /// </summary>
    private readonly ILog _log;
    /// <summary>
    /// Does all of the real work; this class adds only logging and fault translation. The
    /// constructor does not check it for null, so a null delegate makes each call throw inside its
    /// try block, and that surfaces as the method's generic fault.
    /// </summary>
    private readonly SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager.IConnectionInfoService _connectionInfoService;

    /// <summary>
    /// The delegate has to be supplied from outside, so whoever builds the service host decides
    /// which implementation and which lifetime sit behind the single shared instance.
    /// </summary>
    public ConnectionInfoService(SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager.IConnectionInfoService connectionInfoService)
    {
      _connectionInfoService = connectionInfoService;
      _log = LogManager.GetLogger<ConnectionInfoService>();
    }

    /// <summary>
    /// A KeyNotFoundException here means the defaults point to a connection that is gone, which
    /// gets a more specific fault than other errors.
    /// </summary>
    public string GetDefaultConnectionString(int applicationId)
    {
      try
      {
        // The KeyNotFoundException catch must come before the Exception catch; C# rejects a
        // specific catch placed after a catch that already covers its type.
        return _connectionInfoService.GetDefaultConnectionString(applicationId);
      }
      catch (KeyNotFoundException e)
      {
        // The application id goes into the log so the broken default entry can be found, while the
        // client only sees the generic text below.
        _log.Error(m => m("In den Defaults ist für {0} eine Verbindung konfiguriert, die es nicht (mehr) gibt.", applicationId), e);
        // No fault detail type is used, so nothing but this message string crosses the wire.
        throw new FaultException("Beim Abrufen des Default-Strings ist eine Dateninkonsistenz festgestellt worden. Bitte überprüfen Sie die Konfiguration.");
      }
      catch (Exception exception)
      {
        _log.Error(m => m(exception.Message), exception);
        throw new FaultException("Beim Abrufen des Default-Strings ist ein Fehler aufgetreten.");
      }
    }

    /// <summary>
    /// Unlike the other operations, a missing name is reported as false instead of a fault; any
    /// other error still faults.
    /// </summary>
    public bool SetAsDefaultConnection(string name)
    {
      try
      {
        // The null-forgiving operator only silences the compiler's nullable warning and adds no
        // runtime check.
        return _connectionInfoService!.SetAsDefaultConnection(name);
      }
      catch (KeyNotFoundException exception)
      {
        // Only the exception message is logged here, not the requested name, and the caller gets
        // false rather than a fault.
        _log.Error(m => m(exception.Message), exception);
        return false;
      }
      catch (Exception exception)
      {
        _log.Error(m => m("SetAsDefaultConnection({0}) => Fehler: {1}", name, exception.Message), exception);
        throw new FaultException("Beim Setzen der Default-Verbindung ist ein Fehler aufgetreten.");
      }
    }

    public string GetConnectionString(string name)
    {
      try
      {
        return _connectionInfoService.GetConnectionString(name);
      }
      catch (Exception exception)
      {
        // The concatenation runs inside the callback handed to the logger, so it costs nothing
        // unless the logger invokes it.
        _log.Error(m => m("GetConnectionString(" + name + ") => Fehler: " + exception.Message), exception);
        throw new FaultException("Beim Abrufen des Connection-Strings ist ein Fehler aufgetreten.");
      }
    }

    /// <summary>
    /// If connectionBase is null, building the log message throws a NullReferenceException inside
    /// the catch, and that escapes instead of the fault.
    /// </summary>
    public ConnectionInfo AddOrUpdateConnection(ConnectionBase connectionBase)
    {
      try
      {
        // The result comes straight from the delegate, and no fault is raised on success, whether
        // the connection was added or updated.
        return _connectionInfoService.AddOrUpdateConnection(connectionBase);
      }
      catch (Exception exception)
      {
        _log.Error(m => m("AddOrUpdateConnection(" + connectionBase.Name + "...) => Fehler: " + exception.Message), exception);
        throw new FaultException("Beim Aktualisieren der Verbindungs-Information ist ein Fehler aufgetreten.");
      }
    }

    public bool DeleteConnection(string name)
    {
      try
      {
        // A false result from the delegate is passed on as false; only thrown exceptions become
        // faults.
        return _connectionInfoService.DeleteConnection(name);
      }
      catch (Exception exception)
      {
        _log.Error(m => m("DeleteConnection(" + name + ") => Fehler: " + exception.Message), exception);
        throw new FaultException("Beim Löschen der Verbindungs-Information ist ein Fehler aufgetreten.");
      }
    }

    /// <summary>
    /// Only exceptions thrown during this call are caught; if the returned sequence is lazy, errors
    /// while WCF serializes it bypass this handler.
    /// </summary>
    public IEnumerable<ConnectionInfo> GetConnections()
    {
      try
      {
        return _connectionInfoService!.GetConnections();
      }
      catch (Exception exception)
      {
        _log.Error(m => m("GetConnections() => Fehler: " + exception.Message), exception);
        throw new FaultException("Beim Abrufen aller Verbindungen ist ein Fehler aufgetreten.");
      }
    }

    public IEnumerable<ConnectionInfo> GetConnectionsByAppId(int applicationId)
    {
      try
      {
        return _connectionInfoService!.GetConnectionsByAppId(applicationId);
      }
      catch (Exception exception)
      {
        // The log text reuses the name GetConnections and tells the two operations apart only by
        // the application id argument.
        _log.Error(m => m("GetConnections({0}) => Fehler: {1}", applicationId, exception.Message), exception);
        // This fault message is the only one that includes caller input, here the application id.
        throw new FaultException($"Beim Abrufen aller Verbindungen für Applikation {applicationId} ist ein Fehler aufgetreten.");
      }
    }

    public ConnectionInfo GetConnectionByName(string name)
    {
      try
      {
        return _connectionInfoService.GetConnectionByName(name);
      }
      catch (Exception exception)
      {
        _log.Error(m => m("GetConnectionByName(" + name + ") => Fehler: " + exception.Message), exception);
        throw new FaultException("Beim Laden der Konfiguration ist ein Fehler aufgetreten.");
      }
    }

    public IEnumerable<SqlServerInfo> GetSqlServer()
    {
      try
      {
        // The trace entry is written before the call, so it also appears for calls that fail.
        _log.Trace(m => m("Sql-Server werden ermittelt."));
        return _connectionInfoService.GetSqlServer();
      }
      catch (Exception exception)
      {
        _log.Error(m => m(exception.Message), exception);
        throw new FaultException("Beim Laden der Sql-Server ist ein Fehler aufgetreten.");
      }
    }

    /// <summary>
    /// The connection string is not logged here, only the exception message.
    /// </summary>
    public IEnumerable<string> GetSqlDatabases(string connectionString)
    {
      try
      {
        _log.Trace(m => m("Sql-Datenbanken werden ermittelt."));
        // The connection string is passed on untouched; this method neither validates it nor
        // stores it.
        return _connectionInfoService.GetSqlDatabases(connectionString);
      }
      catch (Exception exception)
      {
        _log.Error(m => m(exception.Message), exception);
        throw new FaultException("Beim Laden der Sql-Datenbanken ist ein Fehler aufgetreten.");
      }
    }

    public IEnumerable<ConnectionType> GetConnectionTypes()
    {
      try
      {
        _log.Trace(m => m("Verbindungstypen werden ermittelt."));
        // As with the other listing methods, the result is passed through as returned, with no
        // copying or filtering.
        return _connectionInfoService.GetConnectionTypes();
      }
      catch (Exception exception)
      {
        _log.Error(m => m(exception.Message), exception);
        throw new FaultException("Beim Laden der Verbindungstypen ist ein Fehler aufgetreten.");
      }
    }
  }
}
