/*
 * Checks license keys against an installation key and writes them into the licenses table of a SQL
 * Server database; a small holder type pairing a license ID with a LicenseGetState sits alongside.
 * The installation key comes from a process-wide cache keyed by connection string, or else from a
 * text file that the server reads with OPENROWSET BULK, whose encrypted path is stored in the
 * license subscriber table. Add_Licenses splits an input string into candidate keys and hands each
 * to Save_Lizenz. Save_Lizenz checks lengths and check digits, runs control licenses that delete
 * rows or rebuild the verify key, rebuilds demo and startup keys, and inserts new rows. Most
 * methods report failure as an empty string or a negative code rather than throwing, and the
 * available-licenses cache and verify key are refreshed after rows change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Common.Logging;
using SYRATO.Licensing.DataContracts;
using SYRATO.Vb6Foundation;
using DatabaseFunctions_ = SYRATO.Vb6Foundation.DatabaseFunctions_;
using Microsoft.VisualBasic;

namespace SYRATO.Licensing
{
    /// <summary>
    /// Holds a license ID together with the LicenseGetState reported for it; both properties can be
    /// reassigned after construction.
    /// </summary>
    internal class CachedLicense
    {
        private int _licenseID;
        private LicenseGetState _returnCode;

        public CachedLicense(int licenseID, LicenseGetState returnCode)
        {
            _licenseID = licenseID;
            _returnCode = returnCode;
        }

        public int LicenseID
        {
            get { return _licenseID; }
            set { _licenseID = value; }
        }

        public LicenseGetState ReturnCode
        {
            get { return _returnCode; }
            set { _returnCode = value; }
        }
    }

    /// <summary>
    /// Alle Funkionen zur Lizenzverwaltung in der SYRATO Datenbank
    /// 
    /// In dieser Klasse sind alle Funktionen verfügbar um Lizenzen zu überprüfen und neue Lizenzen in eine Datenbank zu übernehmen.
    /// 
    /// </summary>
    public class DbAddLicenseFunctions
    {
        #region --- Variablen ---

        /// <summary>
        /// Used by the catch blocks that log; the outer catch in Save_Lizenz returns -1 without
        /// logging.
        /// </summary>
        private readonly ILog _log;
        /// <summary>
        /// Supplies the license GUID, the check digit and digit conversion helpers, key decoding,
        /// verify-key handling and the available-licenses cache used throughout.
        /// </summary>
        private readonly DbGeneralLicenseFunctions _generalFunctions;

        #endregion

        #region --- Initialisierung ---

        /// <summary>
        /// Standart Kontruktor
        /// </summary>
        public DbAddLicenseFunctions ()
        {
            _log = LogManager.GetLogger<DbLicenseFunctions>();
            _generalFunctions = new DbGeneralLicenseFunctions();
        }

        #endregion

        #region --- Public Functions ---

        /// <summary>
        /// Liefert den Filialschlüssel (InstallationKey) aus dem Cache oder aus der Lizenzdatei, auf die SYRATOSystem_LicenseSubscriber verweist.
        /// Im Fehlerfall wird ein leerer String zurückgegeben.
        /// Hinweis:
        /// Ruft selber eine Datenbank verbindung auf
        /// </summary>
        public string Get_InstallationKey(string connectionString)
        {
            try
            {
                // The cache is checked before any connection is opened, so once a key is cached
                // for a connection string, no further database round trip is needed.
                string installationKey = GetCachedInstallationKey(connectionString);

                if (!string.IsNullOrWhiteSpace(installationKey))
                    return installationKey;

                // The connection exists only for this lookup and is disposed by the using block;
                // any failure, including a bad connection string, is logged and yields an empty
                // string.
                using (SqlConnection dbConnection = new SqlConnection(connectionString))
                {
                    dbConnection.Open();
                    installationKey = Get_InstallationKey(dbConnection);
                    dbConnection.Close();
                }

                return installationKey;
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Liefert den Filialschlüssel (InstallationKey) aus dem Cache oder aus der Lizenzdatei, auf die SYRATOSystem_LicenseSubscriber verweist.
        /// Hinweis:
        /// Es muss eine funktionieren Datenbankverbindung vorhanden sein.
        /// </summary>
        public string Get_InstallationKey (SqlConnection connection)
        {
            // Cache keys are the connection's ConnectionString, the same value
            // GetInstallationKeyFromDatabase stores under.
            string installationKey = GetCachedInstallationKey(connection.ConnectionString);

            if (!string.IsNullOrWhiteSpace(installationKey))
                return installationKey;

            return GetInstallationKeyFromDatabase(connection);
        }

        /// <summary>
        /// Liest den Filialschlüssel aus der Lizenzdatei, deren Pfad in SYRATOSystem_LicenseSubscriber hinterlegt ist, und legt ihn im Cache ab.
        /// Ist die Verbindung nicht geöffnet oder wird kein Schlüssel gefunden, wird ein leerer String zurückgegeben.
        /// </summary>
        private string GetInstallationKeyFromDatabase (SqlConnection connection)
        {
            // Without an open connection no query can run, so the empty result is returned before
            // touching the database.
            if (connection == null || connection.State != ConnectionState.Open)
                return string.Empty;

            string licenseFile = GetLicenseFileName(connection);

            if (string.IsNullOrWhiteSpace(licenseFile))
                return string.Empty;

            string licenseKey = GetInstallationKey(connection, licenseFile);

            if (string.IsNullOrWhiteSpace(licenseKey))
                return string.Empty;

            // Only a non-blank key is cached; an empty result leaves no entry, so the next call
            // reads the file again.
            GlobalCache.CachedInstallationKeys.Add(connection.ConnectionString, licenseKey);

            return licenseKey;
        }

        private string GetInstallationKey(SqlConnection connection, string licenseFile)
        {
            try
            {
                // OPENROWSET with BULK and SINGLE_CLOB makes SQL Server read the whole file as one
                // text value, so the path is resolved on the server, not the client. Single quotes
                // in the path are doubled to keep it inside the string literal.
                using (SqlCommand dbCommand = new SqlCommand("SELECT x FROM OPENROWSET(BULK '" + licenseFile.Replace("'", "''") + "', SINGLE_CLOB) AS t(x)", connection))
                {
                    object sqlResult = dbCommand.ExecuteScalar();

                    // No row means no file content, so the key is empty.
                    if (sqlResult == null)
                        return string.Empty;

                    string abcdStr;
                    int i;
                    string returnValue = string.Empty;
                    abcdStr = sqlResult.ToString();
                    // Copies leading characters while each is in the accepted set (1-based, as
                    // Strings.Mid requires) and stops at the first one that is not, such as a line
                    // break. Comparison is case-insensitive, so lowercase letters pass and are
                    // kept as they are. Example: content 'A3C9\r\n' gives 'A3C9'. The set has no
                    // B, so the key never contains the B that joins installation and license keys
                    // in stored rows.
                    for (i = 1; i <= Strings.Len(abcdStr); i++)
                    {
                        if (Strings.InStr("ACDEFGHKL0123456789MNOPQRSTUWXYZV", Strings.Mid(abcdStr, i, 1), CompareMethod.Text) <= 0)
                            break;
                        returnValue += Strings.Mid(abcdStr, i, 1);
                    }
                    return returnValue;
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                return string.Empty;
            }
        }

        private string GetCachedInstallationKey (string sqlConnectionstring)
        {
            // A blank connection string cannot be a cache key, so it returns empty without a
            // lookup.
            if (string.IsNullOrWhiteSpace(sqlConnectionstring))
                return string.Empty;
            
            string installationKey;
            // A cache miss returns the same empty string as a missing key, so callers fall back to
            // the file.
            if (!GlobalCache.CachedInstallationKeys.TryGetValue(sqlConnectionstring, out installationKey))
                return string.Empty;
            
            return installationKey;
        }

        /// <summary>
        /// Liest den verschlüsselten Pfad der Lizenzdatei aus SYRATOSystem_LicenseSubscriber und gibt ihn entschlüsselt zurück.
        /// Im Fehlerfall wird ein leerer String zurückgegeben.
        /// </summary>
        private string GetLicenseFileName (SqlConnection connection)
        {
            // The row is chosen by the LicenseGuid of the general functions; its Connect column
            // holds the encrypted file path.
            const string sqlStr = "SELECT Connect FROM SYRATOSystem_LicenseSubscriber WHERE Id = '{0}'";

            try
            {
                using (SqlCommand dbCommand = new SqlCommand(string.Format(sqlStr, _generalFunctions.LicenseGuid), connection))
                {
                    object sqlResult = dbCommand.ExecuteScalar();

                    // ExecuteScalar returns null when no row matches and DBNull.Value when Connect
                    // is NULL, and both give an empty path. A non-string value makes the cast
                    // throw, which is logged and also yields empty.
                    if (sqlResult != null && sqlResult != DBNull.Value)
                        return Helper.Decrypt((string) sqlResult);

                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                return string.Empty;
            }
        }

        /// <summary>
        /// 
        /// Diese Funktion greift auf die Datenbank zu und versucht alle Lizenzen die in der Varibalen licenses übergeben wurden in die Datenbank zu übernehmen.
        /// Sollte dies für einzelne Lizenzen nicht funktionieren sind sie im Ergebnis unter InvalidLicenses in der Reihenfolge wie sie übergeben wurden vorhanden.
        /// Hinweis:
        /// Ruft selber eine Datenbank verbindung auf.
        /// </summary>
        public AddLicensesResult Add_Licenses (string connectionString, string licenses)
        {
            // Prepared before the try so that a failed open or query still returns a result with
            // an empty InvalidLicenses list.
            AddLicensesResult returnValue = new AddLicensesResult
            {
                InvalidLicenses = new List<String>()
            };

            try
            {
                SqlConnection dbConnection;
                dbConnection = new SqlConnection(connectionString);
                dbConnection.Open();
                // The connection-based overload does all parsing and saving, and its result
                // replaces the prepared one.
                returnValue = Add_Licenses(dbConnection, licenses);
                dbConnection.Close();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }

            return returnValue;
        }

        /// <summary>
        /// 
        /// Diese Funktion greift auf die Datenbank zu und versucht alle Lizenzen die in der Varibalen licenses übergeben wurden in die Datenbank zu übernehmen.
        /// Sollte dies für einzelne Lizenzen nicht funktionieren sind sie im Ergebnis unter InvalidLicenses in der Reihenfolge wie sie übergeben wurden vorhanden.
        /// Hinweis:
        /// Es muss eine funktionieren Datenbankverbindung vorhanden sein.
        /// </summary>
        public AddLicensesResult Add_Licenses(SqlConnection connection, string licenses)
        {
            string license = string.Empty;
            // The installation key is fetched once for the whole batch and passed to every
            // Save_Lizenz call.
            string installationKey = Get_InstallationKey(connection);

            // Cleared before saving so availability is recomputed; Save_Lizenz clears it again
            // after each change it makes.
            _generalFunctions.ClearAvailableLicensesCache();

            AddLicensesResult returnValue = new AddLicensesResult
            {
                InvalidLicenses = new List<String>()
            };

            try
            {
                // A key is saved only when a separator character follows it, so a trailing '\r' is
                // appended if missing to flush the last key. Example: 'K1\r\nK2' becomes
                // 'K1\r\nK2\r'. An empty input makes Substring throw, which the catch turns into
                // the prepared empty result.
                if (licenses.Substring(licenses.Length - "\r".Length) != "\r")
                    licenses = licenses + "\r";

                {
                    int i;

                    // Without an open connection nothing is saved. Every separator character adds
                    // an entry with code -11 for the characters collected before it, even when
                    // none were collected, as with the '\n' after a '\r'.
                    if (connection == null || connection.State != ConnectionState.Open)
                    {
                        for (i = 1; i <= licenses.Length; i++)
                        {
                            // This accepted set differs from the one used for the installation
                            // file: it has no 0, M, N, O or Q.
                            if (Strings.InStr("ACDEFGHKL123456789PRSTUWXYZV", licenses.Substring(i - 1, 1), CompareMethod.Text) > 0)
                                license += licenses.Substring(i - 1, 1);
                            else
                            {
                                returnValue.InvalidLicenses.Add(license + " -> " + "-11 -> " + _generalFunctions.GetErrorTextSaveLicense(-11));
                                license = string.Empty;
                            }
                        }
                        return returnValue;
                    }

                    for (i = 1; i <= licenses.Length; i++)
                    {
                        // Any character outside the set ends the current key; case-insensitive
                        // comparison lets lowercase input through unchanged.
                        if (Strings.InStr("ACDEFGHKL123456789PRSTUWXYZV", licenses.Substring(i - 1, 1), CompareMethod.Text) > 0)
                        {
                            license += licenses.Substring(i - 1, 1);
                        }
                        else
                        {
                            // Consecutive separators leave license empty and are skipped, so a
                            // '\r\n' between two keys produces one save, not two.
                            if (license != string.Empty)
                            {
                                int errorNumber = Save_Lizenz(connection, license, installationKey);
                                // Failed keys are reported as 'key -> code -> text' in input
                                // order; code 0 counts as added.
                                if (errorNumber != 0)
                                    returnValue.InvalidLicenses.Add(license + " -> " + errorNumber + " -> " + _generalFunctions.GetErrorTextSaveLicense(errorNumber));
                                else
                                    returnValue.AddedLicenses++;
                            }
                            license = string.Empty;

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the batch; keys already saved stay saved and remain counted
                // in the returned result.
                _log.Error(m => m(e.Message), e);
            }
            
            return returnValue;
        }

        /// <summary>
        /// 
        /// Diese Funktion greift nimmt eine Lizenz als Parameter und speichert sie in der Datenbank.
        /// Die Rückgabe indiziert ob der Vorgang erfolgreich abgeschlossen wurde.
        /// Hinweis
        ///  Es muss eine funktionieren Datenbankverbindung vorhanden sein.
        /// </summary>
        private int Save_Lizenz(SqlConnection connection, string licenseKey, string installationKey)
        {
            // A blank installation key triggers one more lookup through the cache or the license
            // file.
            if (Strings.Len(installationKey) == 0)
                installationKey = Get_InstallationKey(connection);

            // returnVal stays 0 except for rebuilt demo and startup keys, where it becomes a day
            // count that is later encoded into ChangeDate.
            int returnVal = 0;

            // Return codes: 0 success, -1 exception, -2 verify key check failed, -3 bad
            // installation key, -4 bad license key, -5 already stored, -6 no open connection, -7
            // too many startup rows, -8 verify key not written, -9 failure while deleting, -10
            // single license kind.
            if (connection == null || connection.State != ConnectionState.Open)
                return -6;

            try
            {
                // An installation key needs at least 11 non-space characters, and its last
                // character must equal CheckDigit of all the characters before it; otherwise the
                // result is -3.
                if (Strings.Len(Strings.Trim(installationKey)) < 11)
                    return -3;

                if (_generalFunctions.CheckDigit(Strings.Left(installationKey, Strings.Len(installationKey) - 1)) != Strings.Right(installationKey, 1))
                    return -3;

                // The license key must pass the same length and check digit rules, or the result
                // is -4.
                if (Strings.Len(Strings.Trim(licenseKey)) < 11)
                    return -4;

                if (_generalFunctions.CheckDigit(Strings.Left(licenseKey, Strings.Len(licenseKey) - 1)) != Strings.Right(licenseKey, 1))
                    return -4;
                
                // The license type is the third character of the license key, converted by the
                // digit helper.
                DefLicenseType licenseType = (DefLicenseType)_generalFunctions.SYRATONumber2Decimal(Strings.Mid(licenseKey, 3, 1));

                // Control license types create no row; they are validated and then act on existing
                // rows or on the verify key.
                if (licenseType == DefLicenseType.KillAllLicences || licenseType == DefLicenseType.RecreateVerifyKey || licenseType == DefLicenseType.KillAllNonStartupLicences)
                {
                    // Validation always uses the stored form of the key: installation key, then
                    // 'B', then license key.
                    var licenseInfo = _generalFunctions.Get_Lizenz_Info(installationKey, installationKey + "B" + licenseKey, true);
                    
                    if (licenseInfo.LicenseKeyValid == false)
                        return -4;

                    // A control license is accepted on one day only: ValidUntil is a day offset
                    // from the DateSerial base date and must land exactly on today's date from the
                    // database. Example: ValidUntil 9000 works only on the day 9000 days after the
                    // base.
                    if (DateAndTime.DateAdd("d", licenseInfo.ValidUntil, DateAndTime.DateSerial(2000, 1, 1)) != _generalFunctions.GetNow(connection).Date)
                        return -4;
                    
                    // The availability cache is cleared before the new verify key is generated;
                    // this type then returns 0 through the final else branch.
                    if (licenseInfo.LicenseType == DefLicenseType.RecreateVerifyKey)
                    {
                        _generalFunctions.ClearAvailableLicensesCache();
                        string verifyKey = _generalFunctions.VerifyKey_Generate(connection);
                        if (_generalFunctions.VerifyKey_Write(verifyKey, connection) == false)
                            return -8;
                    }

                    if (licenseInfo.LicenseType == DefLicenseType.KillAllLicences)
                    {
                        // Deletes every license row and returns without regenerating the verify
                        // key.
                        using (SqlCommand dbCommand = new SqlCommand("DELETE FROM SYRATOSystem_Licenses", connection))
                        {
                            dbCommand.ExecuteNonQuery();
                        }
                        return 0;
                    }

                    if (licenseInfo.LicenseType == DefLicenseType.KillAllNonStartupLicences)
                    {
                        try
                        {
                            //Aller Nicht Startup Lizenzen löschen
                            using (SqlCommand dbCommand = new SqlCommand("SELECT LicenseKey, Id FROM SYRATOSystem_Licenses WHERE LicenseId > 0", connection))
                            {
                                // Only rows with LicenseId above 0 are read. They are all loaded
                                // into memory and the reader is closed before any DELETE runs,
                                // because the same connection runs the deletes and cannot run
                                // another command while this reader is open unless multiple active
                                // result sets are enabled.
                                var dbReader = dbCommand.ExecuteReader();

                                var alleErrechnetenLizenzen = new List<SyratoSystemLicenses>();
                                while (dbReader.Read())
                                {
                                    alleErrechnetenLizenzen.Add(new SyratoSystemLicenses
                                    {
                                        LicenseKey = (string)dbReader["LicenseKey"],
                                        Id = (Guid)dbReader["Id"]
                                    });
                                }
                                dbReader.Close();

                                foreach (var aktuelleLizenz in alleErrechnetenLizenzen)
                                {
                                    licenseKey = aktuelleLizenz.LicenseKey;
                                    // Stored keys have the form installation key + 'B' + license
                                    // key, and installation keys contain no B, so the text before
                                    // the first B is the installation key. Example: 'A3C9B…' gives
                                    // 'A3C9'.
                                    string installationKeyTemp = Strings.Left(licenseKey, Strings.InStr(licenseKey, "B", CompareMethod.Binary) - 1);
                                    LicenseInfo lizenzData = _generalFunctions.Get_Lizenz_Info(installationKeyTemp, licenseKey, true);

                                    // A row is deleted only if its key validates and its type is
                                    // neither StartUp nor StartUpShort; rows with invalid keys are
                                    // kept.
                                    if (lizenzData.LicenseKeyValid && lizenzData.LicenseType != DefLicenseType.StartUp && lizenzData.LicenseType != DefLicenseType.StartUpShort)
                                    {
                                        // SQL-Injection unmöglich, da die Daten zuerst aus der DB kommen und erst dann gelöscht werden
                                        using (SqlCommand dbCommand2 = new SqlCommand("DELETE FROM SYRATOSystem_Licenses WHERE Id = " + DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(aktuelleLizenz.Id), connection))
                                        {
                                            dbCommand2.ExecuteNonQuery();
                                        }
                                    }
                            }
                            }
                        }
                        catch (Exception e)
                        {
                            _log.Error(m => m(e.Message), e);
                            // Any failure while reading or deleting gives -9; rows already deleted
                            // stay deleted.
                            return -9;
                        }
                        
                        // After the deletions the cache is cleared and a new verify key is
                        // written; -8 if writing fails.
                        _generalFunctions.ClearAvailableLicensesCache();
                        string verifyKey = _generalFunctions.VerifyKey_Generate(connection);
                        if (_generalFunctions.VerifyKey_Write(verifyKey, connection) == false)
                            return -8;

                        return 0;
                    }
                    else
                    {
                        // Reached by RecreateVerifyKey, whose work is already done above.
                        return 0;
                    }
                }

                // The type is read again from the third character; control types have already
                // returned.
                licenseType = (DefLicenseType)_generalFunctions.SYRATONumber2Decimal(Strings.Mid(licenseKey, 3, 1));

                if (licenseType == DefLicenseType.Demoversion || licenseType == DefLicenseType.StartUp || licenseType == DefLicenseType.StartUpShort)
                {
                    // Demo and startup keys are decoded with Get_Lizenz_Info2 and rebuilt, so the
                    // stored key is derived from this installation key rather than taken as
                    // entered.
                    var licenseInfo2 = _generalFunctions.Get_Lizenz_Info2(installationKey, installationKey + "B" + licenseKey);

                    if (licenseInfo2.LicenseKeyValid)
                    {
                        if (licenseInfo2.LicenseKind == DefLicenseKind.licenseSingle)
                            return -10;

                        // Days from the DateSerial base date to today's database date, later
                        // encoded into ChangeDate.
                        returnVal = Convert.ToInt32(DateAndTime.DateDiff("d", DateAndTime.DateSerial(2000, 1, 1), _generalFunctions.GetNow(connection).Date, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                        string newLicenseKey = "";
                        // Layout of the rebuilt key: installation chars 1–2, type digit,
                        // installation char 5, kind digit, check digit; then encoded length and
                        // LicenseId; installation chars 8–10; encoded length and Count; check
                        // digit; encoded length and ValidUntil; last two installation chars; check
                        // digit; then encoded length and a block built from fixed constants, and a
                        // final check digit. Each CheckDigit covers everything before it.
                        newLicenseKey = newLicenseKey + (Strings.Left(installationKey, 2));
                        newLicenseKey = newLicenseKey + (_generalFunctions.Decimal2SYRATONumber((int) licenseInfo2.LicenseType));
                        newLicenseKey = newLicenseKey + (Strings.Mid(installationKey, 5, 1));
                        newLicenseKey = newLicenseKey + (_generalFunctions.Decimal2SYRATONumber((int) licenseInfo2.LicenseKind));
                        newLicenseKey = newLicenseKey + (_generalFunctions.CheckDigit(newLicenseKey));
                        // Each variable field is preceded by its encoded length, which is how the
                        // verify-key step below finds LicenseId at character 7 and onward.
                        string randomStr = _generalFunctions.Decimal2SYRATONumber(licenseInfo2.LicenseId);
                        newLicenseKey = newLicenseKey + (_generalFunctions.Decimal2SYRATONumber(Strings.Len(randomStr)));
                        newLicenseKey = newLicenseKey + randomStr;
                        newLicenseKey = newLicenseKey + (Strings.Mid(installationKey, 8, 3));
                        randomStr = _generalFunctions.Decimal2SYRATONumber(licenseInfo2.Count);
                        newLicenseKey = newLicenseKey + (_generalFunctions.Decimal2SYRATONumber(Strings.Len(randomStr)));
                        newLicenseKey = newLicenseKey + randomStr;
                        newLicenseKey = newLicenseKey + (_generalFunctions.CheckDigit(newLicenseKey));
                        randomStr = _generalFunctions.Decimal2SYRATONumber(licenseInfo2.ValidUntil);
                        newLicenseKey = newLicenseKey + (_generalFunctions.Decimal2SYRATONumber(Strings.Len(randomStr)));
                        newLicenseKey = newLicenseKey + randomStr;
                        newLicenseKey = newLicenseKey + (Strings.Right(installationKey, 2));
                        newLicenseKey = newLicenseKey + (_generalFunctions.CheckDigit(newLicenseKey));
                        // This block is built only from constants, so it is identical in every
                        // rebuilt key.
                        randomStr = _generalFunctions.Decimal2SYRATONumber(Convert.ToInt32(Strings.Format(DateAndTime.DateSerial(2000, 7, 11), "yyyymmdd")));
                        randomStr = randomStr + _generalFunctions.Decimal2SYRATONumber(Convert.ToInt32("1" + (Strings.Format(DateAndTime.TimeSerial(14, 23, 39), "hhmmss"))));
                        randomStr = randomStr + _generalFunctions.Decimal2SYRATONumber(Convert.ToInt32("1" + (Strings.Format(4576, "0000"))));
                        newLicenseKey = newLicenseKey + _generalFunctions.Decimal2SYRATONumber(Strings.Len(randomStr));
                        newLicenseKey = newLicenseKey + (randomStr);
                        newLicenseKey = newLicenseKey + (_generalFunctions.CheckDigit(newLicenseKey));
                        licenseKey = newLicenseKey;

                        // StartUp types are capped per LicenseId: if five or more rows already
                        // exist the save returns -7. Example: a count of 4 allows the insert, and
                        // a count of 5 is rejected.
                        if (licenseInfo2.LicenseType == DefLicenseType.StartUp || licenseInfo2.LicenseType == DefLicenseType.StartUpShort)
                        {
                            int count = 0;
                            using (SqlCommand dbCommand = new SqlCommand("SELECT count(Id) FROM SYRATOSystem_Licenses WHERE LicenseId = " + DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseInfo2.LicenseId), connection))
                            {
                            object sqlResult = dbCommand.ExecuteScalar();
                                if (sqlResult != null && sqlResult != DBNull.Value)
                                    count = (int) sqlResult;
                            }

                            if (count > 4)
                            {
                                return -7;
                            }
                        }
                    }
                }
                else
                {
                    // All other types must validate with Get_Lizenz_Info, or the result is -4.
                    var licenseInfo3 = _generalFunctions.Get_Lizenz_Info(installationKey, installationKey + "B" + licenseKey, true);

                    if (licenseInfo3.LicenseKeyValid == false)
                        return -4;

                    // licenseSingle keys are refused with -10 in both branches.
                    if (licenseInfo3.LicenseKind == DefLicenseKind.licenseSingle)
                        return -10;
                }

                // Rows are written only while the stored verify key checks out; otherwise the
                // result is -2.
                if (_generalFunctions.CheckVerifyKey(connection))
                {
                    // Character 7 gives the encoded length of the LicenseId, and the characters
                    // from 8 onward hold it, matching the layout built above.
                    string text = Strings.Mid(licenseKey, 7, 1);
                    int i = _generalFunctions.SYRATONumber2Decimal(text);
                    text = Strings.Mid(licenseKey, 8, i);
                    int licenseId = _generalFunctions.SYRATONumber2Decimal(text);
                    // ChangeDate encodes returnVal as '1', the digit count of its absolute value,
                    // its digits and a Modulo11 digit, read as minutes after the DateSerial base.
                    // Example: 9000 gives '149000' plus the check digit; keys that were not
                    // rebuilt have returnVal 0, giving '110' plus the check digit.
                    text = "1";
                    string randomStr = Strings.Format(Math.Abs(returnVal), "0");
                    text = text + (Strings.Format(Strings.Len(randomStr), "0"));
                    text = text + randomStr;
                    text = text + (Strings.Format(_generalFunctions.Modulo11(text), "0"));
                    DateTime newDateTime = DateAndTime.DateSerial(1900, 1, 1);
                    newDateTime = DateAndTime.DateAdd("n", Conversion.Val(text), newDateTime);

                    // The full stored form is looked up through a parameter; an existing row gives
                    // -5, so the same key cannot be added twice.
                    using (SqlCommand dbCommand = new SqlCommand("SELECT Id FROM SYRATOSystem_Licenses WHERE LicenseKey = @licenseKey", connection))
                    {
                        dbCommand.Parameters.AddWithValue("@licenseKey", installationKey + "B" + licenseKey);
                        object sqlResult = dbCommand.ExecuteScalar();
                        if (sqlResult == null || sqlResult == DBNull.Value)
                        {
                            // ChangeBy and CreateBy are 'System', ChangeDate is the encoded value,
                            // CreateDate is the server time and Id is a new GUID; values are
                            // formatted by ConvertValue2Sql.
                            randomStr = "INSERT INTO SYRATOSystem_Licenses (ChangeBy, ChangeDate, CreateBy, CreateDate, Id, LicenseId, LicenseKey) VALUES (";
                            randomStr = randomStr +
                                        "'System'," +
                                        DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(newDateTime) +
                                        ",'System',GetDate()," +
                                        DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(Guid.NewGuid()) +
                                        ",";
                            randomStr = randomStr +
                                        DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(licenseId) +
                                        ", " +
                                        DatabaseFunctions_.ConvertValue2Sql.GetConvertValue2Sql(installationKey + "B" + licenseKey);
                            randomStr = randomStr + ")";

                            using (SqlCommand dbCommand2 = new SqlCommand(randomStr, connection))
                            {
                                dbCommand2.ExecuteNonQuery();
                            }

                            // After an insert the cache is cleared and a verify key is regenerated
                            // from the current rows.
                            _generalFunctions.ClearAvailableLicensesCache();

                            string verifyKey = _generalFunctions.VerifyKey_Generate(connection);
                            _generalFunctions.VerifyKey_Write(verifyKey, connection);
                        }
                        else
                        {
                            return -5;
                        }
                    }
                }
                else
                {
                    return -2;
                }

                return 0;
            }
            catch
            {
                // Any exception in the checks, decoding or SQL becomes -1 and is not logged; the
                // delete loop above has its own handler, which returns -9.
                return -1;
            }
        }

        #endregion
    }
}
