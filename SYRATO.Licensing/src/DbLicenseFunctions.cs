/*
 * Manages one client's use of multi-user licenses kept in a license database, which is reached
 * through an encrypted connection string stored in the caller's own database. A constructor opens
 * the caller's database, OpenDbConnection decrypts that string and opens _sqlConnection, and
 * SetDatabase starts a timer that refreshes this client's rows in SYRATOSystem_LicenseOverview
 * every ten seconds. User_GetLizenz checks the cache, existing rows and user restrictions, then
 * Get_License validates the keys and counts seats, and WriteUserInDatabase records the seat.
 * Per-key state such as used volume or the last day seen is packed into a ChangeDate column as a
 * check-digit-protected minute count; Update_Parameter writes it and several methods decode it.
 */
using System;
using Microsoft.VisualBasic;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace SYRATO.Licensing
{
    /// <summary>
    /// This holds one licensing session. The session GUID, the user, and the IP with Windows
    /// session ID identify its rows in SYRATOSystem_LicenseOverview. Dispose releases those rows.
    /// </summary>
    public class DbLicenseFunctions : IDisposable
    {
        /// <summary>
        /// Becomes true only after the license connection is open. While it is false,
        /// User_GetLizenz returns UserNotLoggedIn, and User_GetRemainingDays and
        /// User_GetRemainingVolume return 0, before they touch the database.
        /// </summary>
        private bool _logon_Flag;
        public bool IsLogon { get { return _logon_Flag; } }
        /// <summary>
        /// Drawn at random for each instance and written to the UsedFrom column.
        /// WriteUserInDatabase updates rows by it and Dispose deletes by it, so two instances of
        /// the same user on one host keep separate rows.
        /// </summary>
        private Guid _sessionID;
        /// <summary>
        /// Connection string of the database the caller supplied, not of the license database.
        /// GetActiveLocalLicenses opens its own connection from it to read locally stored keys,
        /// even when logon to the license database failed.
        /// </summary>
        private string _sqlConnectionStringVcs;
        /// <summary>
        /// User_GetLizenz sets this to true before calling Get_License. Get_License sets it to
        /// false for every key whose stored parameter decodes, and back to true for a volume key.
        /// If it is still true afterwards, no overview row is written and nothing is cached.
        /// </summary>
        private bool _volumenLizenz;
        /// <summary>
        /// Heartbeat timer. Only StartTimer creates it, after a successful logon, and its callback
        /// suspends it while the callback runs.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Value in seconds, multiplied by 1000 wherever the timer expects milliseconds. A
        /// 10-second heartbeat keeps live rows well inside the 30-second limit that User_Check
        /// enforces.
        /// </summary>
        private const int TimerInterval = 10;
        private string _syratoUserName = string.Empty;
        private string _ipAdress = string.Empty;
        private string _application = string.Empty;
        /// <summary>
        /// Holds the licenses this instance has written to the overview table, each with its
        /// result, so repeated requests need no database round trip. Only WriteUserInDatabase adds
        /// entries. The timer replaces the whole list when the database row count disagrees with
        /// it.
        /// </summary>
        private List<CachedLicense> _listCachedLicenses;
        /// <summary>
        /// Connection to the license database, opened from the decrypted string. It is null when
        /// logon failed and after Dispose. All license queries share it, including the timer
        /// callback on a thread-pool thread.
        /// </summary>
        private SqlConnection _sqlConnection;
        /// <summary>
        /// Windows session of the current process. GetUsedFromHost appends it to the IP address, so
        /// users in different sessions on one terminal server, sharing one address, get different
        /// host keys.
        /// </summary>
        private readonly int _computerSessionId;
        private readonly Common.Logging.ILog _log;
        private readonly DbGeneralLicenseFunctions _generalFunctions;
        private readonly DbAddLicenseFunctions _addLicenseFunctions;

        /// <summary>
        /// Sets up the state that every other constructor chains to. Used alone, it leaves the
        /// instance logged off with no connection and no timer. Each instance gets a new session
        /// GUID here, which later identifies its overview rows.
        /// </summary>
        public DbLicenseFunctions()
        {
            _log = Common.Logging.LogManager.GetLogger<DbLicenseFunctions>();
            _generalFunctions = new DbGeneralLicenseFunctions();
            _addLicenseFunctions = new DbAddLicenseFunctions();

            _logon_Flag = false;
            _listCachedLicenses = new List<CachedLicense>();
            if (_syratoUserName == null)
                _syratoUserName = string.Empty;
            _syratoUserName = _syratoUserName.ToUpper();

            _computerSessionId = Process.GetCurrentProcess().SessionId;
            _sessionID = Guid.NewGuid();
            _sqlConnectionStringVcs = null;
        }

    
        /// <summary>
        /// Takes an ADO-style connection string, converts it, and opens the caller's database only
        /// long enough to read the license connection. Unlike the other constructors it does not go
        /// through SetDatabase, so no heartbeat timer runs, and the user name, IP address and
        /// application stay empty.
        /// </summary>
        public DbLicenseFunctions(string connectString) : this()
        {        
            _sqlConnectionStringVcs = SYRATO.Vb6Foundation.DatabaseFunctions_.AdoConnectionStringFunctions.ConvertToAdoConnectionString(connectString);
            SqlConnection dbConnection = new SqlConnection(_sqlConnectionStringVcs);
            // A null or empty string leaves the instance logged off, and nothing is opened.
            if (string.IsNullOrEmpty(connectString))
            {
                _logon_Flag = false;
                return;
            }
            try
            {
                // If the caller's database cannot be reached, the error is logged and _logon_Flag
                // stays false instead of an exception reaching the caller.
                dbConnection.Open();
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
                _logon_Flag = false;
                return;
            }
            // The caller's database only supplies the encrypted license connection string. It is
            // closed right afterwards, while _sqlConnection stays open for the session.
            _logon_Flag = OpenDbConnection(dbConnection);
            dbConnection.Close();
        }

        /// <summary>
        /// Builds the connection string from its parts instead of converting one. On success it
        /// records the user, address and application and starts the heartbeat through SetDatabase.
        /// </summary>
        public DbLicenseFunctions(string serverName, string databaseName, string userName, string password, string syratoUserName, string ipAdress, string application) : this()
        {
            SqlConnection dbConnection = null;
            // A missing server or database name logs the instance off without any connection
            // attempt.
            if (string.IsNullOrEmpty(serverName) || databaseName == null || databaseName == string.Empty)
            {
                _logon_Flag = false;
                return;
            }
            SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
            // A null, empty or whitespace user name selects Windows integrated security, and the
            // password argument is then unused. Otherwise a SQL login with user ID and password is
            // used.
            if (string.IsNullOrWhiteSpace(userName))
            {
                connectionString.IntegratedSecurity = true;
            }
            else
            {
                connectionString.UserID = userName;
                connectionString.Password = password;
            }
            connectionString.DataSource = serverName;
            connectionString.InitialCatalog = databaseName;

            try
            {
                _sqlConnectionStringVcs = connectionString.ConnectionString;
                dbConnection = new SqlConnection(_sqlConnectionStringVcs);
                dbConnection.Open();
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
                _logon_Flag = false;
                return;
            }
            // The user name is stored in upper case, so the value encrypted into InUseBy is the
            // same whatever case the caller passes. For example, "admin" and "Admin" both become
            // "ADMIN".
            if (syratoUserName == null)
                syratoUserName = string.Empty;
            _syratoUserName = syratoUserName.ToUpper();
            if (ipAdress == null)
                ipAdress = string.Empty;
            _ipAdress = ipAdress;
            // When the caller gives no address, the machine's own address is looked up. Together
            // with the Windows session ID it forms the UsedFromHost key.
            if (_ipAdress == string.Empty)
                _ipAdress = GetIpAdress();
            if (application == null)
                application = string.Empty;
            _application = application;
            // SetDatabase reads and opens the license connection and starts the timer only if that
            // succeeds. The caller's connection is closed afterwards in either case.
            SetDatabase(dbConnection);
            dbConnection.Close();
        }

        /// <summary>
        /// Works like the single-string constructor, but also records the user, address and
        /// application, and logs on through SetDatabase, so the heartbeat runs.
        /// </summary>
        public DbLicenseFunctions(string connectString, string syratoUserName, string ipAdress, string application) : this()
        {
            _sqlConnectionStringVcs = SYRATO.Vb6Foundation.DatabaseFunctions_.AdoConnectionStringFunctions.ConvertToAdoConnectionString(connectString);
            SqlConnection dbConnection = new SqlConnection(_sqlConnectionStringVcs);
            if (string.IsNullOrEmpty(connectString))
            {
                _logon_Flag = false;
                return;
            }
            try
            {
                dbConnection.Open();
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
                _logon_Flag = false;
                return;
            }
            if (syratoUserName == null)
                syratoUserName = string.Empty;
            _syratoUserName = syratoUserName.ToUpper();
            if (ipAdress == null)
                ipAdress = string.Empty;
            _ipAdress = ipAdress;
            if (_ipAdress == string.Empty)
                _ipAdress = GetIpAdress();
            if (application == null)
                application = string.Empty;
            _application = application;
            SetDatabase(dbConnection);
            dbConnection.Close();
        }

        /// <summary>
        /// Reuses a connection the caller has already opened. If it is null or not Open, the
        /// instance stays logged off. This class never closes it, so the caller keeps ownership.
        /// Its connection string is kept for GetActiveLocalLicenses.
        /// </summary>
        public DbLicenseFunctions(SqlConnection sqlConnection, string syratoUserName, string ipAdress, string application) : this()
        {
            if (sqlConnection == null || sqlConnection.State != ConnectionState.Open)
            {
                return;
            }
            _sqlConnectionStringVcs = sqlConnection.ConnectionString;
            if (syratoUserName == null)
                syratoUserName = string.Empty;
            _syratoUserName = syratoUserName.ToUpper();
            if (ipAdress == null)
                ipAdress = string.Empty;
            _ipAdress = ipAdress;
            if (_ipAdress == string.Empty)
                _ipAdress = GetIpAdress();
            if (application == null)
                application = string.Empty;
            _application = application;
            SetDatabase(sqlConnection);
        }
    


        /// <summary>
        /// Heartbeat callback, called by the timer every TimerInterval seconds on a thread-pool
        /// thread. It sets TimeStamp to server time on every overview row of this user and host
        /// key, which keeps User_Check in any instance from deleting those rows as stale.
        /// </summary>
        private void _timer_Tick(object state)
        {
            string usedFromHost = GetUsedFromHost();
            // A dueTime of Infinite stops further ticks while this one runs, so a slow database
            // cannot make callbacks overlap. The last line re-arms the timer even after a logged
            // error.
            _timer.Change(Timeout.Infinite, TimerInterval * 1000);

            OpenDatabaseAgainWhenClosed();

            try
            {
                // ExecuteReader is used for an UPDATE only to read RecordsAffected, which is the
                // number of rows refreshed.
                using (SqlCommand sqlCommand = new SqlCommand("Update SYRATOSystem_LicenseOverview SET TimeStamp = GetDate() WHERE InUseBy = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Helper.Crypt(_syratoUserName)) + " AND UsedFromHost = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(usedFromHost), _sqlConnection))
                {
                    SqlDataReader sqlReader = sqlCommand.ExecuteReader(CommandBehavior.Default);
                    int count = sqlReader.RecordsAffected;
                    sqlReader.Close();

                    // A count that differs from the cache means rows were removed or added outside
                    // this instance, for example deleted by User_Check after a pause longer than
                    // 30 seconds. Example: with 3 cached licenses and 2 rows updated, the cache is
                    // emptied and all 3 licenses are requested again through User_GetLizenz, which
                    // writes a missing row again and caches it.
                    if (count != _listCachedLicenses.Count)
                    {
                        List<CachedLicense> oldCachedLicenses = _listCachedLicenses;
                        _listCachedLicenses = new List<CachedLicense>();
                        foreach (CachedLicense cached in oldCachedLicenses)
                        {
                            User_GetLizenz(cached.LicenseID);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
            }
            // Re-arms the timer, with the first tick after TimerInterval seconds and then periodic
            // ticks.
            _timer.Change(TimerInterval * 1000, TimerInterval * 1000);
        }


        /// <summary>
        /// Answers whether the current user could hold the license, without taking a seat. It
        /// requires nonzero remaining days first, then uses a cached result, then an existing
        /// overview row, then the restriction rules. It never calls User_Check or Get_License, so
        /// free seat counts play no part here.
        /// </summary>
        public bool User_LicenseAvailable(int licenseId)
        {
            OpenDatabaseAgainWhenClosed();
            if (!LicenseAvailable(licenseId))
                return false;

            var cached = IsLicenseInCache(licenseId);
            if (cached != null)
            {
                // A cached entry alone decides the answer, and only an OK state counts as
                // available.
                return (cached.ReturnCode == LicenseGetState.OK);
            }
            //user already has the license?
            if (UserAlreadyHasLicense(licenseId))
                return true;

            //user is allowed to retrieve the license?
            if (IsUserAllowedToRetrieveLicense(licenseId))
                return true;

            return false;
        }

        /// <summary>
        /// Any nonzero value passes. -1 (no limit) and any positive day count both mean available.
        /// 0 means no usable key was found or the instance is not logged on.
        /// </summary>
        public bool LicenseAvailable(int licenseId)
        {
            return User_GetRemainingDays(licenseId) != 0;
        }

        /// <summary>
        /// Adds up the volume still left over the valid multi-user keys of licenseId. Without such
        /// a key the result is 0, volume keys add ValidUntil minus used volume, and -1 comes from a
        /// full-version key or a time-limited key whose checks pass. Example: one volume key with
        /// ValidUntil 100 and 40 used, and another with 50 and 50 used, give 60 + 0 = 60. Errors
        /// are logged, and the total reached so far is returned.
        /// </summary>
        public int User_GetRemainingVolume(int licenseId)
        {
            int remainingVolume = 0;
            if (!_logon_Flag)
                return 0;
            string installationKey = _addLicenseFunctions.Get_InstallationKey(_sqlConnection);

            try
            {
                OpenDatabaseAgainWhenClosed();

                // The result is computed only when CheckVerifyKey passes. Otherwise it stays 0.
                if (_generalFunctions.CheckVerifyKey(_sqlConnection))
                {
                    List<SYRATO.Licensing.DataContracts.SyratoSystemLicenses> licenseKeysFromDatabase = new List<SYRATO.Licensing.DataContracts.SyratoSystemLicenses>();
                    // Reads every key row directly instead of using the license-key cache that
                    // User_GetRemainingDays uses. The license ID is compared only after each key
                    // has been decoded.
                    using (SqlCommand command = new SqlCommand("SELECT LicenseKey, ChangeDate, CreateDate FROM SYRATOSystem_Licenses", _sqlConnection))
                    {
                        SqlDataReader reader = command.ExecuteReader();
                        try
                        {
                            while (reader.Read())
                            {
                                licenseKeysFromDatabase.Add(new SYRATO.Licensing.DataContracts.SyratoSystemLicenses {
                                    LicenseKey = (string)reader["LicenseKey"],
                                    ChangeDate = (DateTime)reader["ChangeDate"],
                                    CreateDate = (DateTime)reader["CreateDate"]
                                });
                            }
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                    foreach (var syratoSystemLicense in licenseKeysFromDatabase)
                    {
                        string lizenzKey = syratoSystemLicense.LicenseKey;
                        DateTime lastChange = syratoSystemLicense.ChangeDate;
                        SYRATO.Licensing.DataContracts.LicenseInfo licenseInfo = _generalFunctions.Get_Lizenz_Info(installationKey, lizenzKey, true);
                        if (
                            licenseInfo.LicenseKeyValid &&
                            licenseInfo.Count > 0 &&
                            licenseInfo.LicenseKind == DefLicenseKind.licenseMultiuser &&
                            licenseId == licenseInfo.LicenseId)
                        {
                            int lizParameterInt = -1;
                            // ChangeDate also stores a small integer. Its minute count since
                            // DateSerial(1900, 1, 1) is read as a digit string in the format
                            // Update_Parameter writes: a leading "1", one length digit n, n value
                            // digits, then a Modulo11 check digit. Example: the value 42 is stored
                            // as "1242c", where c is Modulo11("1242"). The check passes, "1" is
                            // dropped, n = 2 leaves "42c", and 42 is read.
                            string lizParameterString = Strings.Format(Microsoft.VisualBasic.DateAndTime.DateDiff("n", Microsoft.VisualBasic.DateAndTime.DateSerial(1900, 1, 1), lastChange), "0");
                            int n;
                            // A string of 3 characters or fewer, a wrong check digit, or a length
                            // digit that does not fit leaves lizParameterInt at -1. The key then
                            // adds nothing.
                            if (Strings.Len(lizParameterString) > 3)
                            {
                                if (Strings.Right(lizParameterString, 1) == Strings.Format(_generalFunctions.Modulo11((Strings.Left(lizParameterString, Strings.Len(lizParameterString) - 1))), "0"))
                                {
                                    lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);
                                    n = Convert.ToInt32(Strings.Left(lizParameterString, 1));
                                    lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);

                                    // n must be at least 1 and shorter than the rest of the
                                    // string, because the check digit is still at its end.
                                    if (n > 0 && n < Strings.Len(lizParameterString))
                                    {
                                        lizParameterInt = Convert.ToInt32(Strings.Left(lizParameterString, n));
                                    }
                                }
                            }

                            // A full-version key sets the result to -1. A volume key adds only
                            // while the total is not already -1, so one unlimited key keeps the
                            // total unlimited. The date-based branches set -1 once today is not
                            // earlier than the stored day.
                            if (lizParameterInt >= 0)
                            {
                                switch (licenseInfo.LicenseType)
                                {
                                    case DefLicenseType.Vollversion:
                                        remainingVolume = -1;
                                        break;
                                    case DefLicenseType.Volumen:
                                        if (licenseInfo.ValidUntil > lizParameterInt && remainingVolume >= 0)
                                        {
                                            remainingVolume += licenseInfo.ValidUntil - lizParameterInt;
                                        }
                                        break;
                                    case DefLicenseType.Datum:
                                        if (licenseInfo.ValidUntil >= lizParameterInt)
                                        {
                                            // n is today's date on the database server, counted in
                                            // days since DateSerial(2000, 1, 1). Requiring n >=
                                            // lizParameterInt means today must not be earlier than
                                            // the last day Update_Parameter stored for the key.
                                            n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                            if (n >= lizParameterInt)
                                            {
                                                remainingVolume = -1;
                                            }
                                        }
                                        break;
                                    case DefLicenseType.Demoversion:
                                        // The window ends a fixed number of days after the key
                                        // row's CreateDate, in the same day numbering: 30 here, 90
                                        // for StartUp and 35 for StartUpShort. Example: CreateDate
                                        // at day 9000 gives a limit of 9030.
                                        if (Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate)) + 30 >= lizParameterInt)
                                        {
                                            n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                            if (n >= lizParameterInt)
                                            {
                                                remainingVolume = -1;
                                            }
                                        }
                                        break;
                                    case DefLicenseType.StartUp:
                                        if (Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate)) + 90 >= lizParameterInt)
                                        {
                                            n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                            if (n >= lizParameterInt)
                                            {
                                                remainingVolume = -1;
                                            }
                                        }
                                        break;
                                    case DefLicenseType.StartUpShort:
                                        if (Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate)) + 35 >= lizParameterInt)
                                        {
                                            n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                            if (n >= lizParameterInt)
                                            {
                                                remainingVolume = -1;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
            return remainingVolume;
        }

        /// <summary>
        /// Returns the largest number of days left among the valid multi-user keys of licenseId. -1
        /// means no time limit, from a full-version key or a volume key with volume left. 0 means
        /// no usable key or no logon. Errors are logged and return the value reached so far.
        /// </summary>
        public int User_GetRemainingDays(int licenseId)
        {
            OpenDatabaseAgainWhenClosed();
            int remainingDays = 0;
            if (!_logon_Flag)
                return 0;
            string installationKey = _addLicenseFunctions.Get_InstallationKey(_sqlConnection);
            try
            {
                if (_generalFunctions.CheckVerifyKey(_sqlConnection))
                {
                    // Keys come from the general functions' cache, keyed by this connection's
                    // string. When that returns null, they are loaded from the database into the
                    // cache.
                    var knownLicenses = _generalFunctions.GetLicenseKeysFromCache(_sqlConnection.ConnectionString) ?? _generalFunctions.LoadLicenseKeysFromDatabaseToCache(_sqlConnection);
                    // The filter uses the license ID stored with each cached entry, so this loop
                    // does not compare licenseInfo.LicenseId again as the other loops do.
                    foreach (var syratoSystemLicense in knownLicenses.Where(x => x.LicenseId == licenseId))
                    {
                        string lizenzKey = syratoSystemLicense.LicenseKey;
                        DateTime lastChange = syratoSystemLicense.ChangeDate;

                        SYRATO.Licensing.DataContracts.LicenseInfo licenseInfo = _generalFunctions.Get_Lizenz_Info(installationKey, lizenzKey, true);
                        if (
                            licenseInfo.LicenseKeyValid &&
                            licenseInfo.Count > 0 &&
                            licenseInfo.LicenseKind == DefLicenseKind.licenseMultiuser)
                        {
                            int lizParameterInt = -1;
                            // Uses the same decoding of ChangeDate as User_GetRemainingVolume: a
                            // leading digit, a length digit, the value, and a Modulo11 check
                            // digit.
                            string lizParameterString = Strings.Format(Microsoft.VisualBasic.DateAndTime.DateDiff("n", Microsoft.VisualBasic.DateAndTime.DateSerial(1900, 1, 1), lastChange), "0");
                            int n;
                            if (Strings.Len(lizParameterString) > 3)
                            {
                                if (Strings.Right(lizParameterString, 1) == Strings.Format(_generalFunctions.Modulo11((Strings.Left(lizParameterString, Strings.Len(lizParameterString) - 1))), "0"))
                                {
                                    lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);
                                    n = Convert.ToInt32(Strings.Left(lizParameterString, 1));
                                    lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);

                                    if (n > 0 && n < Strings.Len(lizParameterString))
                                    {
                                        lizParameterInt = Convert.ToInt32(Strings.Left(lizParameterString, n));
                                    }
                                }
                            }

                            // A key whose stored parameter does not decode is skipped entirely.
                            if (lizParameterInt < 0)
                                continue;

                            switch (licenseInfo.LicenseType)
                            {
                                case DefLicenseType.Vollversion:
                                    remainingDays = -1;
                                    break;
                                case DefLicenseType.Volumen:
                                    // Volume keys carry no day count. Volume left, meaning
                                    // ValidUntil above the used amount, counts as unlimited, and a
                                    // key that is used up changes nothing.
                                    if (licenseInfo.ValidUntil <= lizParameterInt)
                                    {
                                        break;
                                    }

                                    // this means 'infinite free licenses'
                                    remainingDays = -1;
                                    break;
                                case DefLicenseType.Datum:
                                    if (licenseInfo.ValidUntil >= lizParameterInt)
                                    {
                                        n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                            Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                        if (n >= lizParameterInt)
                                        {
                                            // Keeps the largest count of remaining days across
                                            // keys, and never replaces an unlimited -1. Example:
                                            // keys ending on days 9010 and 9030 with today at 9000
                                            // give 10, then 30, so the result is 30. Because
                                            // remainingDays starts at 0, a key whose end lies
                                            // before today never produces a negative value.
                                            if (licenseInfo.ValidUntil - n > remainingDays)
                                            {
                                                if (remainingDays >= 0) // Exception for remainingDays = -1 which means 'no limitation'
                                                {
                                                    remainingDays = licenseInfo.ValidUntil - n;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case DefLicenseType.Demoversion:
                                    // The window end is CreateDate plus 30 days, and StartUp (90)
                                    // and StartUpShort (35) work the same way. The days left are
                                    // that end minus today, kept only when larger than the current
                                    // result.
                                    int nSpecialDateInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate));
                                    nSpecialDateInt = nSpecialDateInt + 30;
                                    if (nSpecialDateInt >= lizParameterInt)
                                    {
                                        n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                        if (n >= lizParameterInt)
                                        {
                                            if (nSpecialDateInt - n > remainingDays)
                                            {
                                                if (remainingDays >= 0) // Exception for remainingDays = -1 which means 'no limitation'
                                                {
                                                    remainingDays = nSpecialDateInt - n;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case DefLicenseType.StartUp:
                                    nSpecialDateInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate));
                                    nSpecialDateInt = nSpecialDateInt + 90;
                                    if (nSpecialDateInt >= lizParameterInt)
                                    {
                                        n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                        if (n >= lizParameterInt)
                                        {
                                            if (nSpecialDateInt - n > remainingDays)
                                            {
                                                if (remainingDays >= 0) // Exception for remainingDays = -1 which means 'no limitation'
                                                {
                                                    remainingDays = nSpecialDateInt - n;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case DefLicenseType.StartUpShort:
                                    nSpecialDateInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate));
                                    nSpecialDateInt = nSpecialDateInt + 35;
                                    if (nSpecialDateInt >= lizParameterInt)
                                    {
                                        n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                        if (n >= lizParameterInt)
                                        {
                                            if (nSpecialDateInt - n > remainingDays)
                                            {
                                                if (remainingDays >= 0) // Exception for remainingDays = -1 which means 'no limitation'
                                                {
                                                    remainingDays = nSpecialDateInt - n;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
            return remainingDays;
        }

        /// <summary>
        /// Takes a seat of licenseId for this user and session, or returns the reason it cannot. In
        /// order: stale rows of all users are purged, then the cache, an existing row on this host
        /// and the restriction rules are checked. Get_License then evaluates the keys, and only
        /// non-volume OK results are recorded by WriteUserInDatabase.
        /// </summary>
        public LicenseGetState User_GetLizenz(int licenseId)
        {
            LicenseGetState returnState = LicenseGetState.Unknown;
            if (!_logon_Flag)
                return LicenseGetState.UserNotLoggedIn;

            OpenDatabaseAgainWhenClosed();
            string installationKey = _addLicenseFunctions.Get_InstallationKey(_sqlConnection);

            //checking if user still exists
            User_Check();

            //checking the cached licenses
            var cached = IsLicenseInCache(licenseId);
            if (cached != null)
            {
                // The cached state is returned unchanged. The cache only holds OK entries that
                // WriteUserInDatabase wrote.
                return cached.ReturnCode;
            }

            //user already has the license?
            if (UserAlreadyHasLicense(licenseId))
                return LicenseGetState.OK;

            //user is allowed to retrieve the license?
            if (returnState != LicenseGetState.OK &&
                !IsUserAllowedToRetrieveLicense(licenseId))
                return LicenseGetState.UserNotAllowed;

            // Preset to true so that, if no key decodes, Get_License leaves it true and no
            // overview row is written.
            _volumenLizenz = true;

            //after all this checks we should be able to get the license
            GetLicenseReturnValue getLicenseResult = Get_License(installationKey, licenseId);
            returnState = getLicenseResult.State;

            // A volume license uses up volume through Update_Parameter inside Get_License and
            // occupies no seat row. Every other OK result is recorded, and a failing insert or
            // update turns it into DatabaseError.
            if (returnState == LicenseGetState.OK && !_volumenLizenz)
            {
                returnState = WriteUserInDatabase(licenseId, getLicenseResult.UsedLicenseId);
            }

            if (returnState != LicenseGetState.OK)
                return returnState;

            return LicenseGetState.OK;
        }

        /// <summary>
        /// Lists the valid licenses from the license database and from the caller's database
        /// together. DateTime.MinValue forces both sources to be read. Any other value makes a
        /// source contribute nothing unless it has rows changed after midnight of the day before
        /// lastChanged.
        /// </summary>
        public List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction> GetActiveLicenses(DateTime lastChanged)
        {
            List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction> ret =
                new List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction>();
            ret.AddRange(GetActiveLicensesFromLicenseDb(lastChanged));
            ret.AddRange(GetActiveLocalLicenses(lastChanged));
            return ret;
        }

        /// <summary>
        /// Requires logon. Reads every key row with a positive LicenseId, decodes each one with its
        /// stored parameter, and keeps the valid ones, each tagged "Lizenzmanager" and given its
        /// user restrictions. Database errors here are not caught and reach the caller.
        /// </summary>
        internal List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction> GetActiveLicensesFromLicenseDb(
            DateTime lastChanged)
        {
            List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction> ret =
                new List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction>();
            List<LocalLicenseInfo> licenses = new List<LocalLicenseInfo>();
            if (!_logon_Flag || !AnythingChangedLicenseDb(lastChanged))
                return ret;

            OpenDatabaseAgainWhenClosed();
            using (SqlCommand command =
                new SqlCommand(
                    "SELECT LicenseKey, ChangeDate, CreateDate, LicenseId  FROM SYRATOSystem_Licenses WHERE LicenseId >0",
                    _sqlConnection))
            {
                SqlDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        licenses.Add(new LocalLicenseInfo
                        {
                            LicenseId = Convert.ToInt32(reader["LicenseId"]),
                            LicenseKey = (string) reader["LicenseKey"],
                            CreateDate = (DateTime) reader["CreateDate"],
                            ParameterDate = (DateTime) reader["ChangeDate"]
                        });
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            string installationKey = _addLicenseFunctions.Get_InstallationKey(_sqlConnection);
            // Blank keys are dropped before decoding. A non-empty installation key makes
            // GetLicenseInfoLocalLicense call Get_Lizenz_Info with true as its third argument, as
            // the other key loops in this class do.
            ret.AddRange(licenses.Where(x => !string.IsNullOrWhiteSpace(x.LicenseKey))
                .Select(licenseInfo =>
                    GetLicenseInfoLocalLicense(installationKey, licenseInfo.LicenseKey, licenseInfo.ParameterDate,
                        licenseInfo.LicenseId, licenseInfo.CreateDate))
                .Where(info => info.LicenseKeyValid)
                .Select(info => new SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction
                {
                    Count = info.Count,
                    LicenseId = info.LicenseId,
                    LicenseType = info.LicenseType,
                    ValidUntil = info.ValidUntil,
                    UserRestrictions = GetUserRestrictions(info.LicenseId),
                    Note = "Lizenzmanager",
                    ValidStart = info.ValidStart.Date
                }));
            return ret;
        }

        /// <summary>
        /// Reads keys stored in the caller's own database (ApplicationParameters rows with
        /// ApPaApplicationID 35000) on a separate connection opened from _sqlConnectionStringVcs,
        /// so no license-database logon is needed. Keys are decoded without an installation key,
        /// tagged "Lokale Lizenz", and get no user restrictions. Errors are logged and end the
        /// method with the list built so far.
        /// </summary>
        internal List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction> GetActiveLocalLicenses(
            DateTime lastChanged)
        {
            List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction> ret =
                new List<SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction>();

            if (string.IsNullOrWhiteSpace(_sqlConnectionStringVcs))
                return ret;

            List<LocalLicenseInfo> licenses = new List<LocalLicenseInfo>();
            try
            {
                using (SqlConnection connection = new SqlConnection(_sqlConnectionStringVcs))
                {
                    connection.Open();

                    // When nothing changed, an empty list is returned rather than the earlier
                    // result.
                    if (!AnythingChangedVcsDb(connection, lastChanged))
                        return ret;

                    using (SqlCommand command =
                        new SqlCommand(
                            @"SELECT ApPaNumericValue as LicenseId , ApPaDateValue as ParameterDate, CreateDate, ApPaTextValue as LicenseKey
FROM ApplicationParameters WHERE ApPaApplicationID =35000 and ApPaNumericValue>0 AND NOT ApPaDateValue IS NULL
AND NOT ApPaTextValue IS NULL",
                            connection))
                    {
                        SqlDataReader reader = command.ExecuteReader();
                        try
                        {
                            while (reader.Read())
                            {
                                licenses.Add(new LocalLicenseInfo
                                {
                                    LicenseId = Convert.ToInt32(reader["LicenseId"]),
                                    LicenseKey = (string) reader["LicenseKey"],
                                    CreateDate = (DateTime) reader["CreateDate"],
                                    ParameterDate = (DateTime) reader["ParameterDate"]
                                });
                            }
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }

                    connection.Close();

                    ret.AddRange(licenses.Where(x => !string.IsNullOrWhiteSpace(x.LicenseKey))
                        .Select(dbLicense =>
                            GetLicenseInfoLocalLicense(string.Empty, dbLicense.LicenseKey, dbLicense.ParameterDate,
                                dbLicense.LicenseId, dbLicense.CreateDate))
                        .Where(info => info.LicenseKeyValid)
                        .Select(info => new SYRATO.Licensing.DataContracts.LicenseInfoWithUserRestriction
                        {
                            LicenseId = info.LicenseId,
                            LicenseType = info.LicenseType,
                            ValidUntil = info.ValidUntil,
                            Count = info.Count,
                            Note = "Lokale Lizenz",
                            ValidStart = info.ValidStart.Date
                        }));
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Checks for ApplicationParameters rows of application 35000 changed after midnight of the
        /// day before lastChanged. Example: lastChanged at 14:30 on day D counts changes after
        /// 00:00 on day D−1, so anything changed up to a day before lastChanged is still reported.
        /// DateTime.MinValue skips the query and reports a change.
        /// </summary>
        private bool AnythingChangedVcsDb(SqlConnection con, DateTime lastChanged)
        {
            if (lastChanged == DateTime.MinValue)
                return true;

            try
            {
                using (SqlCommand command = new SqlCommand())
                {
                    command.Connection = con;
                    command.CommandText =
                        "SELECT count(*) FROM ApplicationParameters WHERE ApPaApplicationID =35000 AND ChangeDate > @ChangeDate ";
                    command.Parameters.Add(new SqlParameter
                    {
                        Value = lastChanged.AddDays(-1).Date,
                        SqlDbType = SqlDbType.DateTime,
                        ParameterName = "@ChangeDate"
                    });
                    int res = (int) command.ExecuteScalar();
                    return (res > 0);
                }
            }
            catch (Exception e)
            {
                // A failing query is reported as "nothing changed", so GetActiveLocalLicenses then
                // returns an empty list.
                _log.Error(m => m(e.Message), e);
                return false;
            }
        }

        /// <summary>
        /// Runs the same check against SYRATOSystem_Licenses on the license connection. Without a
        /// catch, query errors propagate to GetActiveLicenses and its caller.
        /// </summary>
        private bool AnythingChangedLicenseDb(DateTime lastChanged)
        {
            if (lastChanged == DateTime.MinValue)
                return true;

            OpenDatabaseAgainWhenClosed();

            using (SqlCommand command = new SqlCommand())
            {
                command.Connection = _sqlConnection;
                command.CommandText = "SELECT count(*) FROM SYRATOSystem_Licenses where ChangeDate > @ChangeDate";
                SqlParameter paramLastChange = new SqlParameter
                {
                    SqlDbType = SqlDbType.DateTime,
                    Value = lastChanged.AddDays(-1).Date,
                    ParameterName = "@ChangeDate"
                };
                command.Parameters.Add(paramLastChange);
                int res = (int) command.ExecuteScalar();
                return (res > 0);
            }
        }

        /// <summary>
        /// Returns every non-blank SYRATOUserName exactly as stored. GetUserRestrictions, by
        /// contrast, passes the same column through Helper.Decrypt. No logon check is made before
        /// the query.
        /// </summary>
        public List<string> GetUsers()
        {
            OpenDatabaseAgainWhenClosed();

            List<string> res = new List<string>();
            using (SqlCommand command =
                new SqlCommand("SELECT SYRATOUserName FROM SYRATOSystem_LicenseUsers", _sqlConnection))
            {
                SqlDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        if (string.IsNullOrWhiteSpace((string) reader["SYRATOUserName"]))
                            continue;
                        res.Add((string) reader["SYRATOUserName"]);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            return res;
        }

        /// <summary>
        /// Lists the users linked through SYRATOSystem_License2User to restriction rows of
        /// licenseId, together with each row's Restricted and Exclusive flags. Stored names are
        /// decrypted, and blank names become null.
        /// </summary>
        private List<SYRATO.Licensing.DataContracts.UserRestriction> GetUserRestrictions(int licenseId)
        {
            var sqlStatementUsers = string.Format(@"SELECT        SYRATOSystem_LicenseUsers.SYRATOUserName, SYRATOSystem_LicenseRestriction.Restricted, SYRATOSystem_LicenseRestriction.Exclusive
                         FROM          SYRATOSystem_License2User INNER JOIN
                                       SYRATOSystem_LicenseUsers ON SYRATOSystem_License2User.ToTable = SYRATOSystem_LicenseUsers.Id INNER JOIN
                                       SYRATOSystem_LicenseRestriction ON SYRATOSystem_License2User.FromTable = SYRATOSystem_LicenseRestriction.Id
                         WHERE        (SYRATOSystem_LicenseRestriction.LicenseID = {0})", licenseId);

            var usersRestrictions = new List<SYRATO.Licensing.DataContracts.UserRestriction>();
            using (SqlCommand command = new SqlCommand(sqlStatementUsers, _sqlConnection))
            {
                SqlDataReader reader = command.ExecuteReader();

                try
                {
                    while (reader.Read())
                    {
                        usersRestrictions.Add(new SYRATO.Licensing.DataContracts.UserRestriction
                        {
                            Exclusive = (bool)reader["Exclusive"],
                            Restricted = (bool)reader["Restricted"],
                            UserName = string.IsNullOrWhiteSpace((string)reader["SYRATOUserName"]) ? null : Helper.Decrypt((string)reader["SYRATOUserName"]),
                        });
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            return usersRestrictions;
        }

        /// <summary>
        /// Returns the first cached entry for licenseId, or null when there is none.
        /// </summary>
        private CachedLicense IsLicenseInCache(int licenseId)
        {
            if (_listCachedLicenses != null)
            {
                return _listCachedLicenses.FirstOrDefault(item => item.LicenseID == licenseId);
            }
            return null;
        }

        /// <summary>
        /// Host key of the form "address:session", for example "&lt;address&gt;:2" for Windows
        /// session 2. It is stored in UsedFromHost and matched by the heartbeat and by
        /// UserAlreadyHasLicense.
        /// </summary>
        private string GetUsedFromHost()
        {
            return _ipAdress + ':' + _computerSessionId;
        }

        /// <summary>
        /// True when an overview row exists for this user (in encrypted form, as stored), this host
        /// key and licenseId, whichever instance wrote it. Errors are logged and give false, and
        /// User_GetLizenz then goes on to request a new seat.
        /// </summary>
        private bool UserAlreadyHasLicense(int licenseId)
        {
            string usedFromHost = GetUsedFromHost();
            try
            {
                using (SqlCommand command =
                    new SqlCommand(
                        "SELECT count(Id) FROM SYRATOSystem_LicenseOverview " +
                        "WHERE InUseBy=" + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Helper.Crypt(_syratoUserName)) +
                        " AND UsedFromHost = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(usedFromHost) +
                        " AND LicenseId = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId),
                        _sqlConnection))
                {
                    // ExecuteScalar returns null when the query yields no row, so the cast is done
                    // only on a value.
                    object o = command.ExecuteScalar();
                    if (o != null)
                    {
                        int records = (int) o;
                        if (records > 0)
                            return true;
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
            }
            return false;
        }

        /// <summary>
        /// Applies the restriction rules. If licenseId has no restriction row, everyone is allowed.
        /// Otherwise the Exclusive flag of the first row decides. For an exclusive license only
        /// linked users are allowed; for a non-exclusive one the linked users are blocked. Example:
        /// with "ADMIN" linked to a non-exclusive license, ADMIN gets false and everyone else true.
        /// Errors are logged and deny access.
        /// </summary>
        private bool IsUserAllowedToRetrieveLicense(int licenseId)
        {
            try
            {
                bool exclusiveLicense = false;

                using (SqlCommand command =
                    new SqlCommand(
                        "SELECT TOP 1 Exclusive " +
                        "FROM SYRATOSystem_LicenseRestriction " +
                        "WHERE LicenseID = " +
                        SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId),
                        _sqlConnection))
                {
                    object o = command.ExecuteScalar();
                    // A DBNull Exclusive value is treated like a missing restriction row, so
                    // access is allowed.
                    if (o == null || o == DBNull.Value)
                        return true;

                    exclusiveLicense = (bool)o;
                }

                using (SqlCommand command =
                    new SqlCommand(
                        "SELECT TOP 1 SYRATOSystem_License2User.Id " +
                        "FROM SYRATOSystem_License2User " +
                        "INNER JOIN SYRATOSystem_LicenseUsers ON SYRATOSystem_License2User.ToTable = SYRATOSystem_LicenseUsers.Id " +
                        "INNER JOIN SYRATOSystem_LicenseRestriction ON SYRATOSystem_License2User.FromTable = SYRATOSystem_LicenseRestriction.Id " +
                        "WHERE " +
                            "    (SYRATOSystem_LicenseRestriction.LicenseID = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId) + ") " +
                            "AND (SYRATOSystem_LicenseUsers.SYRATOUserName = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Helper.Crypt(_syratoUserName)) + ")",
                        _sqlConnection))
                {
                    object o = command.ExecuteScalar();
                    if (exclusiveLicense)
                        return (o != null && o != DBNull.Value);
                    
                    return (o == null || o == DBNull.Value);
                }
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
            }
            return false;
        }


        /// <summary>
        /// Records the seat. It updates this session's row for the user and licenseId and inserts
        /// one if none matched. On success the license is cached as OK. An exception returns
        /// DatabaseError and caches nothing.
        /// </summary>
        private LicenseGetState WriteUserInDatabase(int licenseId, Guid usedLicenseGuid)
        {
            try
            {
                string usedFromHost = GetUsedFromHost();
                string sqlString = "UPDATE SYRATOSystem_LicenseOverview SET ";
                sqlString += "UsedFromHost = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(usedFromHost);
                sqlString += ", UsedFrom = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(_sessionID);
                sqlString += ", InUseByApp = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Helper.Crypt(_application));
                sqlString += ", ChangeBy = 'System'";
                sqlString += ", ChangeDate = GetDate()";
                sqlString += ", TimeStamp = GetDate() ";
                // The WHERE clause matches on UsedFrom, the session GUID, not on the host key, so
                // each instance keeps its own row. UsedFromHost and InUseByApp are refreshed in
                // place.
                sqlString += "WHERE InUseBy = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Helper.Crypt(_syratoUserName)) + 
                    " AND LicenseID = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId) +
                    " AND UsedFrom = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(_sessionID);

                using (SqlCommand command = new SqlCommand(sqlString, _sqlConnection))
                {
                    int rows = command.ExecuteNonQuery();
                    // When no row was updated, a row is inserted with a new Id and server-time
                    // timestamps. UsedLicense receives the Id of the key row Get_License chose, or
                    // NULL when that is Guid.Empty.
                    if (rows == 0)
                    {
                        //new row
                        string sqlStringInsert =
                            "INSERT INTO SYRATOSystem_LicenseOverview (ChangeBy, ChangeDate, CreateBy, CreateDate, Id, InUseBy, InUseByApp, LicenseID, TimeStamp, UsedFrom, UsedFromHost, UsedLicense) ";
                        sqlStringInsert += " VALUES (";
                        sqlStringInsert +=
                            "'System'," +
                            "GetDate()," +
                            "'System'," +
                            "GetDate(), " +
                            SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Guid.NewGuid()) + ", " +
                            SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Helper.Crypt(_syratoUserName)) + ", " +
                            SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Helper.Crypt(_application)) + ", " +
                            SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId) + ", " +
                            "GetDate(), " +
                            SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(_sessionID) + ", " +
                            SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(usedFromHost);
                        sqlStringInsert += (usedLicenseGuid != Guid.Empty ? ", " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(usedLicenseGuid) : ", NULL");
                        sqlStringInsert += ")";
                        using (SqlCommand commandInsert = new SqlCommand(sqlStringInsert, _sqlConnection))
                        {
                            commandInsert.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                return LicenseGetState.DatabaseError;
            }
            _listCachedLicenses.Add(new CachedLicense(licenseId, LicenseGetState.OK));
            return LicenseGetState.OK;
        }

        /// <summary>
        /// Deletes overview rows of every user whose TimeStamp differs from server time by more
        /// than 30 seconds in either direction, so ABS also removes rows stamped in the future. A
        /// 10-second heartbeat keeps live rows well below that limit. Failures are only logged.
        /// </summary>
        private void User_Check()
        {
            try
            {
                string sqlString =
                    "DELETE FROM SYRATOSystem_LicenseOverview WHERE ABS(datediff(SECOND,TimeStamp, GETDATE())) > 30";
                using (SqlCommand command = new SqlCommand(sqlString, _sqlConnection))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
            }
        }

        /// <summary>
        /// Considers every key row of licenseId, because Guid.Empty selects no single row.
        /// </summary>
        private GetLicenseReturnValue Get_License(string installationKey, int licenseId)
        {
            return Get_License(installationKey, licenseId, Guid.Empty);
        }

        /// <summary>
        /// Decides whether a seat for licenseId can be granted. It checks logon and the verify key,
        /// reads the key rows, decodes each one, and branches on the license type. Along the way it
        /// moves the stored parameter forward through Update_Parameter and adds up the seats of
        /// usable keys. With exclusive counting, it finally compares the rows in use with that
        /// total. UsedLicenseId ends as the Id of the last key row that qualified.
        /// </summary>
        private GetLicenseReturnValue Get_License(string installationKey, int licenseId, Guid toUseLicenseGuid)
        {
            var result = new GetLicenseReturnValue
            {
                State = LicenseGetState.Unknown,
                UsedLicenseId = Guid.Empty
            };
            string lizenzKey = String.Empty;
            bool exclusiveLizenz = false;
            int gesamtLizenzen = 0;

            if (!_logon_Flag)
            {
                _log.Error(m => m("Noch nicht an Lizenz-DLL angemeldet"));
                result.State = LicenseGetState.UserNotLoggedIn;
                return result;
            }
            
            string verify_String_1 = _generalFunctions.VerifyKey_Generate(_sqlConnection);
            string verify_String_2 = _generalFunctions.VerifyKey_Read(_sqlConnection);
            // The generated and stored verify strings must match. On a mismatch,
            // StartsSecondVerifyWithCleanCache recomputes both. If they still differ,
            // VerifyKeyInvalid is returned before any key is read.
            if (verify_String_1 != verify_String_2)
            {
                _generalFunctions.StartsSecondVerifyWithCleanCache(_sqlConnection, out verify_String_1, out verify_String_2);
                if (verify_String_1 != verify_String_2)
                {
                    result.State = LicenseGetState.VerifyKeyInvalid;
                    return result;
                }
            }

            string sqlString = "SELECT Id, LicenseKey, ChangeDate, CreateDate FROM SYRATOSystem_Licenses " +
                               "WHERE LicenseId = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId);
            // A non-empty toUseLicenseGuid limits the query to that key row. Guid.Empty, which the
            // short overload passes, reads all rows of licenseId.
            if (toUseLicenseGuid != Guid.Empty)
                sqlString += " AND Id = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(toUseLicenseGuid);

            List<SYRATO.Licensing.DataContracts.SyratoSystemLicenses> licenseKeysFromDatabase = new List<SYRATO.Licensing.DataContracts.SyratoSystemLicenses>();
            
            using (SqlCommand command = new SqlCommand(sqlString, _sqlConnection))
            {
                SqlDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        licenseKeysFromDatabase.Add(new SYRATO.Licensing.DataContracts.SyratoSystemLicenses {
                            Id = (Guid)reader["Id"],
                            LicenseKey = (string)reader["LicenseKey"],
                            ChangeDate = (DateTime)reader["ChangeDate"],
                            CreateDate = (DateTime)reader["CreateDate"]
                        });
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            // If licenseId has no key row at all, the result is LicenseUnknown.
            if (!licenseKeysFromDatabase.Any())
            {
                result.State = LicenseGetState.LicenseUnknown;
                return result;
            }

            foreach(var syratoSystemLicense in licenseKeysFromDatabase)
            {
                // The loop stops after the first key that produced OK, which happens only through
                // a volume key with volume left. Seats of later keys are then not added.
                if (result.State == LicenseGetState.OK)
                    break;

                lizenzKey = syratoSystemLicense.LicenseKey;
                DateTime lastChange = syratoSystemLicense.ChangeDate;
                SYRATO.Licensing.DataContracts.LicenseInfo licenseInfo = _generalFunctions.Get_Lizenz_Info(installationKey, lizenzKey, true);
                // A key that is invalid, has no seats, is not multi-user, or belongs to another
                // license ID skips the type switch. It still reaches the single-user and exclusive
                // checks below.
                if (
                    licenseInfo.LicenseKeyValid &&
                    licenseInfo.Count > 0 &&
                    licenseInfo.LicenseKind == DefLicenseKind.licenseMultiuser &&
                    licenseId == licenseInfo.LicenseId)
                {
                    int lizParameterInt = -1;
                    string lizParameterString =
                        Strings.Format(
                            Microsoft.VisualBasic.DateAndTime.DateDiff("n", Microsoft.VisualBasic.DateAndTime.DateSerial(1900, 1, 1), lastChange),
                            "0");
                    int n;
                    if (Strings.Len(lizParameterString) > 3)
                    {
                        if (
                            Strings.Right(lizParameterString, 1) ==
                            Strings.Format(_generalFunctions.Modulo11((Strings.Left(lizParameterString, lizParameterString.Length - 1))), "0"))
                        {
                            lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);
                            n = Convert.ToInt32(Strings.Left(lizParameterString, 1));
                            lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);

                            if (n > 0 && n < lizParameterString.Length)
                            {
                                lizParameterInt = Convert.ToInt32(Strings.Left(lizParameterString, n));
                            }
                        }
                    }
                    if (lizParameterInt >= 0)
                    {
                        // Every key that decodes resets the flag, and a volume key sets it again.
                        // With mixed keys the last decoded key therefore decides. Example: a
                        // volume key followed by a full-version key leaves it false, so a row is
                        // written.
                        _volumenLizenz = false;//vorläufig
                        switch (licenseInfo.LicenseType)
                        {
                            // A full-version key is always usable. It adds its Count to the seat
                            // total and leaves the state open for the seat check below.
                            case DefLicenseType.Vollversion:
                                result.UsedLicenseId = syratoSystemLicense.Id;
                                gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                _log.Debug(m => m("Voll-Lizenz gefunden für Lizenz-ID " + Conversion.Str(licenseId) + " (" + Strings.Trim(Conversion.Str(licenseInfo.Count)) + ")"));
                                break;
                            // Each grant raises the stored used count by one through
                            // Update_Parameter and returns OK without counting seats. Example:
                            // ValidUntil 100 with 99 stored writes 100 and grants. The next
                            // request finds 100 not greater than 100 and gets NoVolumeLeft.
                            case DefLicenseType.Volumen:
                                _volumenLizenz = true;
                                if (licenseInfo.ValidUntil > lizParameterInt)
                                {
                                    result.UsedLicenseId = syratoSystemLicense.Id;
                                    lizParameterInt++;
                                    if (Update_Parameter(installationKey, lizenzKey, lizParameterInt) == 0)
                                        result.State = LicenseGetState.OK;
                                }
                                else
                                {
                                    result.State = LicenseGetState.NoVolumeLeft;
                                }
                                break;
                            case DefLicenseType.Datum:
                                // Neither ValidUntil nor today may lie before the stored day. When
                                // today is later, the stored day moves forward to today, so a
                                // later request dated before that day gets DateExpired. Example:
                                // stored 9000, ValidUntil 9100, today 9050: 9050 is written and
                                // the key's Count is added.
                                if (licenseInfo.ValidUntil >= lizParameterInt)
                                {
                                    n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                        Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                    if (n >= lizParameterInt)
                                    {
                                        result.UsedLicenseId = syratoSystemLicense.Id;
                                        if (n > lizParameterInt)
                                        {
                                            if (
                                                Update_Parameter(installationKey, lizenzKey, n) == 0)
                                            {
                                                // When Update_Parameter returns nonzero, this key
                                                // adds no seats and sets no state.
                                                if (licenseInfo.ValidUntil >= n)
                                                    gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                                else
                                                    result.State = LicenseGetState.DateExpired;
                                            }
                                        }
                                        else
                                        {
                                            gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                        }
                                    }
                                    else
                                    {
                                        result.State = LicenseGetState.DateExpired;
                                    }
                                }
                                else
                                {
                                    result.State = LicenseGetState.DateExpired;
                                }
                                break;
                            // The window ends 30 days after the key row's CreateDate. When today
                            // is later than the stored day, the stored day moves forward to today,
                            // and seats count only while today is within the window. A key outside
                            // the window adds no seats.
                            case DefLicenseType.Demoversion:
                                int sonderDatumInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                    Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate));
                                sonderDatumInt = sonderDatumInt + 30;
                                if (sonderDatumInt >= lizParameterInt)
                                {
                                    n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                        Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                    if (n >= lizParameterInt)
                                    {
                                        result.UsedLicenseId = syratoSystemLicense.Id;
                                        if (n > lizParameterInt)
                                        {
                                            if (
                                                Update_Parameter(installationKey, lizenzKey, n) == 0 &&
                                                sonderDatumInt >= n)
                                                gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                        }
                                        else
                                        {
                                            gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                        }
                                    }
                                    else
                                    {
                                        result.State = LicenseGetState.DateExpired;
                                    }
                                }
                                break;
                            // Works like the demo branch with a 90-day window. It also sets
                            // DateExpired when the stored day lies past the window or today lies
                            // before the stored day.
                            case DefLicenseType.StartUp:
                                sonderDatumInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                    Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate));
                                sonderDatumInt = sonderDatumInt + 90;
                                if (sonderDatumInt >= lizParameterInt)
                                {
                                    n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                        Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                    if (n >= lizParameterInt)
                                    {
                                        result.UsedLicenseId = syratoSystemLicense.Id;
                                        if (n > lizParameterInt)
                                        {
                                            if (
                                                Update_Parameter(installationKey, lizenzKey, n) == 0 &&
                                                sonderDatumInt >= n)
                                                gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                        }
                                        else
                                        {
                                            gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                        }
                                    }
                                    else
                                    {
                                        result.State = LicenseGetState.DateExpired;
                                    }
                                }
                                else
                                {
                                    result.State = LicenseGetState.DateExpired;
                                }
                                break;
                            // Works like the StartUp branch with a 35-day window after CreateDate.
                            case DefLicenseType.StartUpShort:
                                sonderDatumInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                    Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), syratoSystemLicense.CreateDate));
                                sonderDatumInt = sonderDatumInt + 35;
                                if (sonderDatumInt >= lizParameterInt)
                                {
                                    n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d",
                                        Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                                    if (n >= lizParameterInt)
                                    {
                                        result.UsedLicenseId = syratoSystemLicense.Id;
                                        if (n > lizParameterInt)
                                        {
                                            if (
                                                Update_Parameter(installationKey, lizenzKey, n) == 0 &&
                                                sonderDatumInt >= n)
                                                gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                        }
                                        else
                                        {
                                            gesamtLizenzen = gesamtLizenzen + licenseInfo.Count;
                                        }
                                    }
                                    else
                                    {
                                        result.State = LicenseGetState.DateExpired;
                                    }
                                }
                                else
                                {
                                    result.State = LicenseGetState.DateExpired;
                                }
                                break;
                        }
                    }
                }
                // A single-user key sets SingleUserLicense. That state stays unless a later key or
                // the final seat check changes it.
                if (licenseInfo.LicenseKind == DefLicenseKind.licenseSingle)
                {
                    result.State = LicenseGetState.SingleUserLicense;
                }
                // Exclusive counting is switched on when the character five positions after the
                // first "B" in the key is "A". Example: with "B" at position 6, position 11 is
                // checked. Without a "B", InStr returns 0 and position 5 is checked. Once set, it
                // stays on for the remaining keys.
                if (Strings.Mid(lizenzKey, Strings.InStr(lizenzKey, "B") + 5, 1) == "A")
                {
                    exclusiveLizenz = true;
                }
            }
            // A volume grant returns at once, without the seat count.
            if (result.State == LicenseGetState.OK)
                return result;

            // With no seats added up, the state left by the loop is returned, for example
            // DateExpired or LicenseUnknown.
            if (gesamtLizenzen <= 0)
                return result;

            // Without exclusive counting, seats are not compared with rows in use, and the loop's
            // state is returned as it stands.
            if (!exclusiveLizenz)
                return result;

            _log.Debug(m => m("Es stehen insgesamt" + gesamtLizenzen.ToString() + " Lizenzen für die ID " + licenseId.ToString() + " zur Verfügung"));
            _log.Debug(m => m("In der Datenbank nachschaun, wieviele Lizenzen von der ID " + licenseId.ToString() +
                              " bereits in Gebrauch sind"));
            // Starts at the total, so if the count query yields no value, the request ends as
            // NoFreeLicenses.
            int lizenzenInGebrauch = gesamtLizenzen; //von der DB zu holen
            using (
                SqlCommand command =
                    new SqlCommand(
                        "SELECT Count(Id) " +
                        "FROM SYRATOSystem_LicenseOverview " +
                        "WHERE LicenseID = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId),
                        _sqlConnection))
            {
                // Counts overview rows of licenseId across all users and hosts. Example: 5 seats
                // with 4 rows in use gives OK, and 5 rows give NoFreeLicenses.
                object o = command.ExecuteScalar();
                if (o != null && o != DBNull.Value)
                {
                    lizenzenInGebrauch = (int)o;
                }
            }
            _log.Debug(m => m("Datenbank meldet, daß" + lizenzenInGebrauch.ToString() + " der Lizenz-ID " +
                              licenseId.ToString() + " in Gebrauch sind"));
            if (lizenzenInGebrauch < gesamtLizenzen)
            {
                _log.Debug(m => m("Lizenz wird erteilt"));
                result.State = LicenseGetState.OK;
            }
            else
            {
                _log.Debug(m => m("[FAIL] Lizenz wird nicht erteilt, da bereits alle in Gebrauch sind"));
                result.State = LicenseGetState.NoFreeLicenses;
            }
            return result;
        }

        /// <summary>
        /// Validates both keys, then encodes the parameter into ChangeDate of the matching key row.
        /// Return codes: 0 stored, -6 not logged on, -3 bad installation key, -4 bad license key,
        /// -2 verify key failed, -5 no matching row. Callers treat only 0 as success.
        /// </summary>
        private int Update_Parameter(string installationKey, string lizenzKey, int parameter)
        {
            int functionReturnValue;

            if (!_logon_Flag)
                return -6;

            // After trimming, the installation key must have at least 11 characters, and its last
            // character must equal CheckDigit of the rest.
            if (Strings.Len(Strings.Trim(installationKey)) < 11)
                return -3;

            if (_generalFunctions.CheckDigit(Strings.Left(installationKey, Strings.Len(installationKey) - 1)) !=
                Strings.Right(installationKey, 1))
                return -3;

            if (Strings.Len(Strings.Trim(lizenzKey)) < 11)
                return -4;

            // The license key must start with the installation key. That prefix and one more
            // character are then cut off, leaving a remainder with its own check digit. Example:
            // an installation key of 11 characters and a key of 30 leave the last 18 characters.
            if (Strings.Left(lizenzKey, Strings.Len(installationKey)) != installationKey)
                return -4;

            lizenzKey = Strings.Right(lizenzKey, Strings.Len(lizenzKey) - Strings.Len(installationKey) - 1);
            if (_generalFunctions.CheckDigit(Strings.Left(lizenzKey, Strings.Len(lizenzKey) - 1)) !=
                Strings.Right(lizenzKey, 1))
                return -4;

            if (!_generalFunctions.CheckVerifyKey(_sqlConnection))
                return -2;

            string zahlString = Strings.Mid(lizenzKey, 7, 1);
            int länge = _generalFunctions.SYRATONumber2Decimal(zahlString);
            zahlString = Strings.Mid(lizenzKey, 8, länge);
            _generalFunctions.SYRATONumber2Decimal(zahlString);

            // Builds "1", the length of |parameter|, its digits, and a Modulo11 check digit. For
            // example, parameter 7 gives "117" plus a check digit. The decoders drop the first
            // character unread and take the next one as the length.
            zahlString = "1";
            string Par = Strings.Format(Math.Abs(parameter), "0");
            zahlString += Strings.Format(Strings.Len(Par), "0");
            zahlString += Par;
            zahlString += Strings.Format(_generalFunctions.Modulo11(zahlString), "0");

            DateTime dtSpecialDate = Microsoft.VisualBasic.DateAndTime.DateSerial(1900, 1, 1);
            // The digit string becomes a number of minutes added to DateSerial(1900, 1, 1).
            // Reading ChangeDate back with DateDiff in minutes recovers the same digits.
            dtSpecialDate = Microsoft.VisualBasic.DateAndTime.DateAdd("n", Conversion.Val(zahlString), dtSpecialDate);
            string sqlString = " WHERE LicenseKey LIKE @LicenseKey";
            // Rebuilds the full stored key, with "B" as the character after the installation key,
            // and uses it as the LIKE pattern.
            string licenseKeyPattern = installationKey + "B" + lizenzKey;
            using (SqlCommand command = new SqlCommand("SELECT Id FROM SYRATOSystem_Licenses" + sqlString, _sqlConnection))
            {
                command.Parameters.AddWithValue("@LicenseKey", licenseKeyPattern);
                object o = command.ExecuteScalar();
                if (o != null && o != DBNull.Value)
                {
                    using (
                        SqlCommand commandUpdate =
                            new SqlCommand(
                                "UPDATE SYRATOSystem_Licenses SET " +
                                "ChangeDate = " + SYRATO.Vb6Foundation.DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(dtSpecialDate) +
                                ", ChangeBy = 'System' " + sqlString,
                                _sqlConnection))
                    {
                        commandUpdate.Parameters.AddWithValue("@LicenseKey", licenseKeyPattern);
                        commandUpdate.ExecuteNonQuery();
                    }

                    // After the row changes, the available-licenses cache is cleared and a newly
                    // generated verify key is stored. Get_License compares that stored key against
                    // VerifyKey_Generate before it reads any key.
                    _generalFunctions.ClearAvailableLicensesCache();
                    string verify_String_1 = _generalFunctions.VerifyKey_Generate(_sqlConnection);
                    _generalFunctions.VerifyKey_Write(verify_String_1, _sqlConnection);

                    functionReturnValue = 0;
                }
                else
                {
                    functionReturnValue = -5;
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Called only from SetDatabase after logon. The first tick comes after TimerInterval
        /// seconds, then one follows each interval.
        /// </summary>
        private void StartTimer()
        {
            _timer = new Timer(
                _timer_Tick
                , null , TimerInterval * 1000, TimerInterval * 1000);
        }

        /// <summary>
        /// The database the caller connects to only holds an encrypted connection string in
        /// SYRATOSystem_DBLicConnection. All license work then runs on a separate connection,
        /// _sqlConnection, that is opened from this string. An empty or missing entry means the
        /// user is not logged on.
        /// </summary>
        private bool OpenDbConnection(SqlConnection conn)
        {
            try
            {
                using (SqlCommand command = new SqlCommand("SELECT Connection FROM SYRATOSystem_DBLicConnection", conn))
                {
                    var tmpObject = command.ExecuteScalar();
                    if (tmpObject == null || tmpObject == DBNull.Value)
                    {
                        _sqlConnection = null;
                        _logon_Flag = false;
                        return false;
                    }

                    string tmpString = Helper.Decrypt((string)tmpObject);
                    // DBNull is already excluded above, so only an empty decrypted string reaches
                    // the else branch, which logs the instance off.
                    if (tmpObject != DBNull.Value && tmpString.Length > 0)
                    {
                        _sqlConnection = new SqlConnection(tmpString);
                        _sqlConnection.Open();
                    }
                    else
                    {
                        _sqlConnection = null;
                        _logon_Flag = false;
                        return false;
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
                _sqlConnection = null;
                _logon_Flag = false;
                return false;
            }
            return true;
        }

        private void SetDatabase(SqlConnection conn)
        {
            // The logon result comes only from reading and opening the license connection. The
            // heartbeat timer starts only when that succeeds.
            var logOnFlag = OpenDbConnection(conn);
            _logon_Flag = logOnFlag;
            if (logOnFlag == false)
                return;

            StartTimer();
        }

        /// <summary>
        /// Picks the host's address. It skips null entries and the IPv4 loopback text, stops at the
        /// first IPv4 address, and otherwise keeps the last other address listed. Without any such
        /// address it returns an empty string.
        /// </summary>
        private string GetIpAdress()
        {
            string strHostName = System.Net.Dns.GetHostName();

            string ip = string.Empty;
            var addresses = System.Net.Dns.GetHostAddresses(strHostName);
            foreach (var address in addresses)
            {
                if (address == null)
                    continue;
                if (address.ToString() == "127.0.0.1")
                    continue;
                ip = address.ToString();
                if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    break;
            }
            return ip;
        }

        /// <summary>
        /// Reopens the shared license connection when it is not open. Many queries and the
        /// heartbeat call this first, so a closed connection is restored. A null connection or
        /// blank string does nothing, and a failed open is only logged, so the following command
        /// fails instead.
        /// </summary>
        private void OpenDatabaseAgainWhenClosed()
        {
            if (_sqlConnection == null)
                return;

            if (string.IsNullOrWhiteSpace(_sqlConnection.ConnectionString))
                return;

            if (_sqlConnection.State == ConnectionState.Open)
                return;
            
            try
            {
                _sqlConnection.Open();
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
            }
        }

        /// <summary>
        /// Decodes one key together with its stored parameter and decides whether it is valid now,
        /// returning the info with LicenseKeyValid cleared on failure and ValidStart set to
        /// createDate's date. Unlike Get_License, it writes nothing back. For the demo and start-up
        /// types, ValidUntil is replaced by the window end day counted from DateSerial(2000, 1, 1).
        /// </summary>
        internal SYRATO.Licensing.DataContracts.LicenseInfo GetLicenseInfoLocalLicense(string installationKey, string lizenzKey, DateTime date,
           int licenseId, DateTime createDate)
        {
            // True when an installation key is supplied (the license-database path) and false for
            // keys read from ApplicationParameters. The value is passed on to Get_Lizenz_Info.
            bool ignoreInstallationKeyCheck = !string.IsNullOrWhiteSpace(installationKey);
            DateTime parameterDate = date;
            SYRATO.Licensing.DataContracts.LicenseInfo licenseInfo = _generalFunctions.Get_Lizenz_Info(installationKey, lizenzKey, ignoreInstallationKeyCheck);
            licenseInfo.ValidStart = createDate.Date;
            if (!licenseInfo.LicenseKeyValid)
                return licenseInfo;

            if (licenseInfo.Count <= 0)//should not be possible - but for safety
            {
                licenseInfo.LicenseKeyValid = false;
                return licenseInfo;
            }

            // A key decoding to a license ID other than the one stored with its row is marked
            // invalid.
            if (licenseId != licenseInfo.LicenseId)
            {
                licenseInfo.LicenseKeyValid = false;
                return licenseInfo;
            }

            int lizParameterInt = -1;
            var lizParameterString = Strings.Format(Microsoft.VisualBasic.DateAndTime.DateDiff("n", Microsoft.VisualBasic.DateAndTime.DateSerial(1900, 1, 1), parameterDate), "0");

            if (Strings.Len(lizParameterString) > 3)
            {
                if (Strings.Right(lizParameterString, 1) ==
                    Strings.Format(_generalFunctions.Modulo11(Strings.Left(lizParameterString, lizParameterString.Length - 1)), "0"))
                {
                    lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);
                    var n = Convert.ToInt32(Strings.Left(lizParameterString, 1));
                    lizParameterString = Strings.Right(lizParameterString, Strings.Len(lizParameterString) - 1);

                    if (n > 0 && n < lizParameterString.Length)
                    {
                        lizParameterInt = Convert.ToInt32(Strings.Left(lizParameterString, n));
                    }
                }
            }

            // If the stored parameter does not decode, the info is returned with the validity
            // Get_Lizenz_Info gave it.
            if (lizParameterInt < 0)
                return licenseInfo;

            switch (licenseInfo.LicenseType)
            {
                case DefLicenseType.Vollversion:
                    _log.Debug(m => m("Voll-Lizenz gefunden für Lizenz-ID " + Conversion.Str(licenseId) + " (" + Strings.Trim(Conversion.Str(licenseInfo.Count)) + ")"));
                    break;
                // A volume key stays valid only while the used count is below ValidUntil.
                case DefLicenseType.Volumen:
                    if (licenseInfo.ValidUntil <= lizParameterInt)
                        licenseInfo.LicenseKeyValid = false;
                    break;
                case DefLicenseType.Datum:
                    if (licenseInfo.ValidUntil >= lizParameterInt)
                    {
                        // Today, counted in days since DateSerial(2000, 1, 1), must not lie before
                        // the stored day. A date key also needs a ValidUntil that is not before
                        // the stored day.
                        int n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                        if (n < lizParameterInt)
                            licenseInfo.LicenseKeyValid = false;
                    }
                    else
                        licenseInfo.LicenseKeyValid = false;
                    break;
                case DefLicenseType.Demoversion:
                    // ReSharper disable once InconsistentNaming
                    int sonderDatumInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), createDate));
                    sonderDatumInt = sonderDatumInt + 30;
                    if (sonderDatumInt >= lizParameterInt)
                    {
                        var n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                        if (n >= lizParameterInt)
                        {
                            if(sonderDatumInt >= n)
                            licenseInfo.ValidUntil = sonderDatumInt;
                            else
                                licenseInfo.LicenseKeyValid = false;
                        }
                        else
                            licenseInfo.LicenseKeyValid = false;
                    }
                    break;
                case DefLicenseType.StartUp:
                    // ReSharper disable once InconsistentNaming
                    sonderDatumInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), createDate));
                    sonderDatumInt = sonderDatumInt + 90;
                    if (sonderDatumInt >= lizParameterInt)
                    {
                        int n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                        if (n >= lizParameterInt)
                        {
                            if (sonderDatumInt >= n)
                                licenseInfo.ValidUntil = sonderDatumInt;
                            else
                                licenseInfo.LicenseKeyValid = false;
                        }
                        else
                            licenseInfo.LicenseKeyValid = false;
                    }
                    else
                        licenseInfo.LicenseKeyValid = false;
                    break;
                case DefLicenseType.StartUpShort:
                    // ReSharper disable once InconsistentNaming
                    sonderDatumInt = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), createDate));
                    sonderDatumInt = sonderDatumInt + 35;
                    if (sonderDatumInt >= lizParameterInt)
                    {
                        int n = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", Microsoft.VisualBasic.DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(_sqlConnection).Date));
                        if (n >= lizParameterInt)
                        {
                            if (sonderDatumInt >= n)
                                licenseInfo.ValidUntil = sonderDatumInt;
                            else
                                licenseInfo.LicenseKeyValid = false;
                        }
                        else
                            licenseInfo.LicenseKeyValid = false;
                    }
                    else
                        licenseInfo.LicenseKeyValid = false;
                    break;
            }
            return licenseInfo;
        }

        /// <summary>
        /// Stops the heartbeat and, when the license connection is open, deletes this instance's
        /// overview rows, matched by user and session GUID. The seats are then free at once instead
        /// of after User_Check's 30 seconds. Delete errors are swallowed, and the connection is
        /// closed and cleared.
        /// </summary>
        public void Dispose()
        {
            _timer?.Change(Timeout.Infinite, TimerInterval * 1000);
            if (_sqlConnection != null && _sqlConnection.State == ConnectionState.Open)
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("DELETE FROM SYRATOSystem_LicenseOverview WHERE InUseBy = @InUseBy AND UsedFrom = @UsedFrom", _sqlConnection))
                    {
                        command.Parameters.AddWithValue("@InUseBy", Helper.Crypt(_syratoUserName));
                        // The GUID is passed as a string, and the delete compares it with the
                        // UsedFrom value that WriteUserInDatabase stored.
                        command.Parameters.AddWithValue("@UsedFrom", _sessionID.ToString());
                        command.ExecuteNonQuery();
                    }
                }
                catch
                {
                    // ignored
                }
                _sqlConnection.Close();
            }
            _sqlConnection = null;
        }
    }
}
