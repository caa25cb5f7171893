/*
 * Validates license keys against installation keys, computes and stores a verify key
 * fingerprinting the license table, and turns numeric and enum results into German status texts.
 * License and verify keys are written in a 27-character alphabet and carry check digits from
 * CheckDigit, so parsing and checking depend on SYRATONumber2Decimal, Decimal2SYRATONumber and
 * CheckDigit. License rows are read once per connection string into GlobalCache and reused until
 * the day changes or the cache is cleared. VerifyKey_Generate and VerifyKey_Read both work from
 * that cached list, and CheckVerifyKey compares their results, retrying once against a freshly
 * loaded cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Common.Logging;
using SYRATO.Licensing.DataContracts;
using Microsoft.VisualBasic;

#pragma warning disable 618

namespace SYRATO.Licensing
{
    internal class DbGeneralLicenseFunctions
    {
        // License && Install key

        internal const string LicenseTableName = "SYRATOSystem_Licenses";
        /// <summary>
        /// Table, column and overview names used by licensing code. The SQL text in this class
        /// spells the license table and its columns out literally rather than using these
        /// constants.
        /// </summary>
        internal const string LicenseIdFieldName = "LicenseId";
        internal const string LicenceAndInstallKeyFieldName = "LicenseKey";


        // Concurrent usage

        internal const string UserTableName = "SYRATOSystem_LicenseOverview";
        internal const string UserDateField = "TimeStamp";
        internal const string UserUsernameField = "InUseBy";
        private const string UserGuidField = "UsedFrom";


        /// <summary>
        /// Common.Logging logger. Every method logs and swallows its exceptions here instead of
        /// letting them reach the caller.
        /// </summary>
        private readonly ILog _log;

        public DbGeneralLicenseFunctions()
        {
            _log = LogManager.GetLogger<DbGeneralLicenseFunctions>();
        }

        /// <summary>
        /// Builds a new Guid from the same fixed text on every access, so callers always get the
        /// same value.
        /// </summary>
        internal Guid LicenseGuid => new Guid("53911cc5-c2ef-414a-be32-4f065c7c5bbc");


        /// <summary>
        /// Decodes lizenzKey into a LicenseInfo; LicenseKeyValid becomes true only when every field
        /// and check digit passes. With checkInstallationKey set, the key must begin with
        /// installationKey plus one separator character, and several embedded fields must match
        /// characters of installationKey. Without it, parsing starts after the first "B" and those
        /// comparisons are skipped, though their positions are still stepped over. Any exception is
        /// logged and the partly filled, invalid result is returned.
        /// </summary>
        public LicenseInfo Get_Lizenz_Info(string installationKey, string lizenzKey, bool checkInstallationKey = true)
        {
            var lic = new LicenseInfo {LicenseKeyValid = false};

            try
            {
                if (checkInstallationKey)
                {
                    // The installation key needs at least 11 non-blank characters, because later
                    // steps read its characters 5 and 8 to 10 and its last two.
                    if (Strings.Len(Strings.Trim(installationKey)) < 11)
                    {
                        _log.Debug(m => m("InstallationsKey ist kürzer als 11 Zeichen"));
                        return lic;
                    }

                    // The last character of the installation key must be the check digit of
                    // everything before it.
                    if (CheckDigit(Strings.Left(installationKey, Strings.Len(installationKey) - 1)) !=
                        Strings.Right(installationKey, 1))
                    {
                        _log.Debug(m => m("Prüfziffer des Installationsschlüssels ist nicht korrekt"));
                        return lic;
                    }

                    // The license key must be longer than the installation key, since it carries
                    // that key as a prefix plus its own payload.
                    if (Strings.Len(Strings.Trim(lizenzKey)) < 11 || Strings.Len(lizenzKey) <= Strings.Len(installationKey))
                    {
                        _log.Debug(m =>
                            m("Lizenzschlüssel ist kürzer als 11 Zeichen oder kürzer als der Installationsschlüssel"));
                        return lic;
                    }

                    if (Strings.Left(lizenzKey, Strings.Len(installationKey)) != installationKey)
                    {
                        _log.Debug(m => m("Der LizenzKey passt nicht zum Installationsschlüssel"));
                        return lic;
                    }

                    // Removes the installation-key prefix and one further character. For example,
                    // a 30-character key after an 11-character prefix leaves 30 - 11 - 1 = 18
                    // characters.
                    lizenzKey = Strings.Right(lizenzKey, Strings.Len(lizenzKey) - Strings.Len(installationKey) - 1);
                    // The remaining payload must end in the check digit of everything before it.
                    if (CheckDigit(Strings.Left(lizenzKey, Strings.Len(lizenzKey) - 1)) != Strings.Right(lizenzKey, 1))
                    {
                        _log.Debug(m => m("Prüfziffer des Lizenzkeys ist nicht korrekt"));
                        return lic;
                    }
                }
                else
                {
                    // InStr is 1-based and returns 0 when "B" is absent, so Mid from position + 1
                    // keeps only the text after the first "B". A key without any "B" is rejected.
                    if (Strings.InStr(lizenzKey, "B", CompareMethod.Binary) > 0)
                    {
                        lizenzKey = Strings.Mid(lizenzKey, Strings.InStr(lizenzKey, "B", CompareMethod.Binary) + 1);
                    }
                    else
                    {
                        return lic;
                    }
                }

                // Walks the payload with a 1-based cursor i. The layout is: 2 characters matching
                // the start of the installation key; a type digit; 1 character matching
                // installation-key character 5; a kind digit; a check digit; a length digit and
                // then the license id; 3 characters matching installation-key characters 8 to 10;
                // a length digit and then the count; a check digit; a length digit and then
                // ValidUntil; 2 characters matching the end of the installation key; a check
                // digit; a length digit and a skipped field; and a final check digit.
                var szLk = lizenzKey;
                var i = 1;

                if (Strings.Mid(szLk, i, 2) == Strings.Left(installationKey, 2) || !checkInstallationKey)
                {
                    i += 2;
                    lic.LicenseType = (DefLicenseType) SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                    i++;
                    if (Strings.Mid(szLk, i, 1) == Strings.Mid(installationKey, 5, 1) || !checkInstallationKey)
                    {
                        i++;
                        lic.LicenseKind = (DefLicenseKind) SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                        i++;
                        // Each intermediate check digit covers the whole payload before it,
                        // through position i - 1, not only the latest field.
                        if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                        {
                            i++;
                            // Variable-length fields are preceded by one base-27 digit giving
                            // their length. For example, a length digit worth 3 makes the next
                            // three characters the license id, and i then moves past them.
                            var iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                            i++;
                            lic.LicenseId = SYRATONumber2Decimal(Strings.Mid(szLk, i, iLen));
                            i += iLen;
                            if (Strings.Mid(szLk, i, 3) == Strings.Mid(installationKey, 8, 3) || !checkInstallationKey)
                            {
                                i += 3;
                                iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                                i++;
                                lic.Count = SYRATONumber2Decimal(Strings.Mid(szLk, i, iLen));
                                i += iLen;
                                if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                                {
                                    i++;
                                    iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                                    i++;
                                    lic.ValidUntil = SYRATONumber2Decimal(Strings.Mid(szLk, i, iLen));
                                    i += iLen;
                                    if (Strings.Mid(szLk, i, 2) == Strings.Right(installationKey, 2) ||
                                        !checkInstallationKey)

                                    {
                                        i += 2;
                                        if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                                        {
                                            i++;
                                            iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                                            i++;
                                            // This length-prefixed field is stepped over without
                                            // being decoded. It is still covered by the final
                                            // check digit.
                                            i += iLen;
                                            if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                                            {
                                                // This is the only path that marks the key as valid.
                                                // Every failed comparison above falls through to the
                                                // final return with LicenseKeyValid still false.
                                                lic.LicenseKeyValid = true;
                                                return lic;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }

            return lic;
        }

        /// <summary>
        /// Validates a license key the way Get_Lizenz_Info does with installation checking, but it
        /// accepts only Demoversion, StartUp and StartUpShort types. The installation-key fields
        /// embedded in the payload are skipped instead of compared, so the key only has to carry
        /// the installation key as its prefix and have correct check digits. LicenseType starts as
        /// Vollversion so a rejected key never reports a demo or start-up type.
        /// </summary>
        internal LicenseInfo Get_Lizenz_Info2(string installationKey, string lizenzKey)
        {
            var lic = new LicenseInfo {LicenseType = DefLicenseType.Vollversion, LicenseKeyValid = false};

            try
            {
                if (Strings.Len(Strings.Trim(installationKey)) < 11)
                {
                    _log.Debug(m => m("Länge des Installationsschlüssel passt nicht"));
                    return lic;
                }

                if (CheckDigit(Strings.Left(installationKey, Strings.Len(installationKey) - 1)) !=
                    Strings.Right(installationKey, 1))
                {
                    _log.Debug(m => m("Prüfziffer des Installationsschlüssel passt nicht"));
                    return lic;
                }

                if (Strings.Len(Strings.Trim(lizenzKey)) < 11 || Strings.Len(lizenzKey) <= Strings.Len(installationKey))
                {
                    _log.Debug(m => m("Lizenzschlüssel hat nicht die erwartete Länge"));
                    return lic;
                }

                if (Strings.Left(lizenzKey, Strings.Len(installationKey)) != installationKey)
                {
                    _log.Debug(m => m("Der Lizenzkey passt nicht zum Installationsschlüssel"));
                    return lic;
                }

                // Same prefix strip as in Get_Lizenz_Info: the installation key plus one separator
                // character.
                lizenzKey = Strings.Right(lizenzKey, Strings.Len(lizenzKey) - Strings.Len(installationKey) - 1);
                if (CheckDigit(Strings.Left(lizenzKey, Strings.Len(lizenzKey) - 1)) != Strings.Right(lizenzKey, 1))
                {
                    _log.Debug(m => m("Prüfziffer des Lizenzkeys passt nicht"));
                    return lic;
                }

                // The type digit sits at payload position 3, after the two characters tied to the
                // installation key. It is checked before anything else is parsed.
                var licenseTypeChecker = (DefLicenseType) SYRATONumber2Decimal(Strings.Mid(lizenzKey, 3, 1));
                switch (licenseTypeChecker)
                {
                    case DefLicenseType.Demoversion:
                    case DefLicenseType.StartUp:
                    case DefLicenseType.StartUpShort:
                        break;
                    default:
                        _log.Debug(m => m("Es handelt sich nicht um eine Demo- oder StartUp Lizenz"));
                        return lic;
                }

                // Same field walk as Get_Lizenz_Info, but the 1-, 3- and 2-character
                // installation-key fields are only skipped, by the separate i++, i += 3 and i += 2
                // steps.
                var szLk = lizenzKey;
                var i = 1;

                i += 2;
                lic.LicenseType = (DefLicenseType) SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                i++;
                i++;
                lic.LicenseKind = (DefLicenseKind) SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                i++;
                if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                {
                    i++;
                    var iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                    i++;
                    lic.LicenseId = SYRATONumber2Decimal(Strings.Mid(szLk, i, iLen));
                    i += iLen;
                    i += 3;
                    iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                    i++;
                    lic.Count = SYRATONumber2Decimal(Strings.Mid(szLk, i, iLen));
                    i += iLen;
                    if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                    {
                        i++;
                        iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                        i++;
                        lic.ValidUntil = SYRATONumber2Decimal(Strings.Mid(szLk, i, iLen));
                        i += iLen;
                        i += 2;
                        if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                        {
                            i++;
                            iLen = SYRATONumber2Decimal(Strings.Mid(szLk, i, 1));
                            i++;
                            i += iLen;
                            if (CheckDigit(Strings.Left(szLk, i - 1)) == Strings.Mid(szLk, i, 1))
                            {
                                lic.LicenseKeyValid = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }

            return lic;
        }

        /// <summary>
        /// Maps a license-save return code to a German message. Every value of zero or above counts
        /// as success, and unlisted negative codes fall back to the generic unknown-error text.
        /// </summary>
        internal string GetErrorTextSaveLicense(int ret)
        {
            if (ret >= 0)
            {
                return "OK";
            }

            switch (ret)
            {
                case -1:
                    return "Unbekannter Fehler";
                case -2:
                    return "Der Verify-Key stimmt nicht mehr";
                case -3:
                    return "Ungültiger InstallationKey";
                case -4:
                    return "Ungültige Lizenz";
                case -5:
                    return "Lizenz ist schon im System vorhanden";
                case -6:
                    return "Das Logon wurde nicht erfolgreich durchgeführt";
                case -7:
                    return "Es sind schon 5 StartUp-Lizenzen im System installiert";
                case -8:
                    return "Der VerifyKey konnte nicht neu geschrieben werden (lizenzRecreateVerifyKey)";
                case -9:
                    return "Es konnten nicht alle Lizenzen fehlerfrei gelöscht werden (lizenzKillAllLicences)";
                case -10:
                    return "EinzelplatzSchlüssel wurde übergeben";
                case -11:
                    return "Nicht an der Datenbank angemeldet";
                default:
                    return "Unbekannter Fehler";
            }
        }

        /// <summary>
        /// Derives the verify key from the licence rows with a positive LicenseId, read from the
        /// cache or loaded from the database. That excludes the LicenseId -1 row that stores the
        /// verify key itself. Returns an empty string when the connection is not open, or when an
        /// exception is logged before key is built.
        /// </summary>
        internal string VerifyKey_Generate(SqlConnection connection)
        {
            // Starts at 1000000 and counts one per license, so 2 licenses give 1000002. That
            // number is written in base 27 in the key.
            var iSum = 1000000;
            var szSum1 = string.Empty;
            var szSum2 = string.Empty;
            var szSum3 = string.Empty;
            var key = string.Empty;

            if (connection == null || connection.State != ConnectionState.Open)
            {
                return string.Empty;
            }

            try
            {
                var sqlLicenses =
                    GetLicenseKeysFromCache(connection.ConnectionString) ??
                    LoadLicenseKeysFromDatabaseToCache(connection);

                // Ordering by DbOrderPosition, which is the row number over Id, keeps the
                // collected characters in the same sequence on every run.
                var datenbankInfo =
                    sqlLicenses.Where(x => x.LicenseId != null && x.LicenseId > 0)
                        .OrderBy(x => x.DbOrderPosition).ToList();

                foreach (var lizenzDatei in datenbankInfo)
                {
                    iSum++;
                    szSum1 += Strings.Left(lizenzDatei.LicenseKey, 1);
                    szSum2 += Strings.Right(lizenzDatei.LicenseKey, 1);
                    // Counts whole minutes from 1900-01-01 to the row's ChangeDate and keeps only
                    // the last decimal digit. Any change to a license row's ChangeDate can
                    // therefore alter the verify key.
                    var minute = Strings.Format(
                        DateAndTime.DateDiff(DateInterval.Minute, DateAndTime.DateSerial(1900, 1, 1),
                            lizenzDatei.ChangeDate, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1), "0");
                    szSum3 += Strings.Right(minute, 1);
                }

                // Fixed fallbacks stand in when no license row exists, so CheckDigit always gets
                // non-empty input.
                if (string.Equals(szSum1, string.Empty))
                {
                    szSum1 = "ERT335HS";
                }

                if (string.Equals(szSum2, string.Empty))
                {
                    szSum2 = "987LARZY";
                }

                if (string.Equals(szSum3, string.Empty))
                {
                    szSum3 = "57920194";
                }

                // The key is "VK", the base-27 count, three check digits each behind a fixed
                // two-character marker, "LD", and finally a check digit over the whole string
                // built so far.
                key = "VK";
                key = key + Decimal2SYRATONumber(iSum);
                key = key + "3Z";
                key = key + CheckDigit(szSum1);
                key = key + "V7";
                key = key + CheckDigit(szSum2);
                key = key + "EP";
                key = key + CheckDigit(szSum3);
                key = key + "LD";
                key = key + CheckDigit(key);
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }

            return key;
        }

        /// <summary>
        /// Returns the stored verify key from the LicenseId -1 row. When the table has no rows at
        /// all, it returns a freshly generated key, so CheckVerifyKey succeeds on an empty table.
        /// When licenses exist but no -1 row does, it returns an empty string, which never equals a
        /// generated key.
        /// </summary>
        internal string VerifyKey_Read(SqlConnection connection)
        {
            if (connection == null || connection.State != ConnectionState.Open)
            {
                return string.Empty;
            }

            try
            {
                var licenses =
                    GetLicenseKeysFromCache(connection.ConnectionString) ??
                    LoadLicenseKeysFromDatabaseToCache(connection);

                var globalLicense = licenses.FirstOrDefault(x => x.LicenseId == -1);
                if (globalLicense != null)
                {
                    return VerifyKeyRead(connection, globalLicense);
                }

                return !licenses.Any() ? VerifyKey_Generate(connection) : string.Empty;
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// A stored key starting with "PX" is replaced. The cache is cleared, a key is generated
        /// from current database rows and written back, and the new key is returned only if the
        /// write succeeded. Otherwise the old stored text is returned.
        /// </summary>
        private string VerifyKeyRead(SqlConnection connection, SyratoSystemLicenses lizenzDatei)
        {
            if (Strings.Left(lizenzDatei.LicenseKey, 2) != "PX")
            {
                return lizenzDatei.LicenseKey;
            }

            ClearAvailableLicensesCache();
            var newKey = VerifyKey_Generate(connection);
            return VerifyKey_Write(newKey, connection) ? newKey : lizenzDatei.LicenseKey;
        }

        /// <summary>
        /// Reads every row of the license table and registers the list in GlobalCache under the
        /// connection string. DbOrderPosition is computed in SQL as the row number ordered by Id.
        /// Every column is cast directly, so each must hold a non-NULL value of the expected type
        /// or the read fails.
        /// </summary>
        internal List<SyratoSystemLicenses> LoadLicenseKeysFromDatabaseToCache(SqlConnection connection)
        {
            const string selectFromDatabase =
                "SELECT ROW_NUMBER() OVER (ORDER BY Id) as DbOrderPosition, ChangeBy, ChangeDate, CreateBy, CreateDate, Id, LicenseId, LicenseKey FROM SYRATOSystem_Licenses";
            var licenses = new List<SyratoSystemLicenses>();
            using (var sqlCommand = new SqlCommand(selectFromDatabase, connection))
            {
                var reader = sqlCommand.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        licenses.Add(
                            new SyratoSystemLicenses
                            {
                                DbOrderPosition = Convert.ToInt32(reader["DbOrderPosition"]),
                                ChangeBy = (string) reader["ChangeBy"],
                                ChangeDate = (DateTime) reader["ChangeDate"],
                                CreateBy = (string) reader["CreateBy"],
                                CreateDate = (DateTime) reader["CreateDate"],
                                Id = (Guid) reader["Id"],
                                LicenseId = (int) reader["LicenseId"],
                                LicenseKey = (string) reader["LicenseKey"]
                            });
                    }
                }
                finally
                {
                    // The reader is not in a using block, so this finally is what closes it even
                    // when a cast throws. It must close before another command runs on the same
                    // connection.
                    reader.Close();
                }
            }

            // The cache date is stamped only when the cache is empty, so it records when the first
            // entry of the current cache was made.
            if (!GlobalCache.AvailableLicenses.Any())
            {
                GlobalCache.CacheInitialized = DateTime.Today;
            }

            GlobalCache.AvailableLicenses.Add(connection.ConnectionString, licenses);

            return licenses;
        }

        /// <summary>
        /// Returns the cached license list for the connection string, or null when there is none,
        /// so callers fall back to LoadLicenseKeysFromDatabaseToCache. A cache stamped before today
        /// is cleared first, so cached data lasts at most until midnight. A blank connection string
        /// always misses.
        /// </summary>
        internal List<SyratoSystemLicenses> GetLicenseKeysFromCache(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return null;
            }

            if (GlobalCache.CacheInitialized < DateTime.Today)
            {
                ClearAvailableLicensesCache();
            }

            return GlobalCache.AvailableLicenses.TryGetValue(connectionString, out var licenses) ? licenses : null;
        }

        /// <summary>
        /// Stores the verify key in the LicenseId -1 row. It updates that row and inserts a new row
        /// only when the update touched nothing. It returns true after either write, and false when
        /// the connection is not open or a command throws. A null key is stored as an empty string.
        /// </summary>
        internal bool VerifyKey_Write(string key, SqlConnection connection)
        {
            if (connection == null || connection.State != ConnectionState.Open)
            {
                return false;
            }

            try
            {
                // First try to update old key
                const string lizenseLoesungUpdate =
                    "UPDATE SYRATOSystem_Licenses SET LicenseKey = @key, ChangeBy = 'System', ChangeDate = GetDate() WHERE LicenseId = -1";
                using (var sqlCommand = new SqlCommand(lizenseLoesungUpdate, connection))
                {
                    sqlCommand.Parameters.AddWithValue("@key", key ?? string.Empty);
                    var anzahl = sqlCommand.ExecuteNonQuery();
                    if (anzahl != 0)
                    {
                        return true;
                    }
                }

                // No record found to update - add it to db
                const string lizenseLoesungInsert =
                    "INSERT INTO SYRATOSystem_Licenses (ChangeBy, ChangeDate, CreateBy, CreateDate, Id, LicenseId, LicenseKey) VALUES ('System', GetDate(), 'System', GetDate(), @id, -1, @key)";
                using (var sqlCommand = new SqlCommand(lizenseLoesungInsert, connection))
                {
                    sqlCommand.Parameters.AddWithValue("@id", Guid.NewGuid());
                    sqlCommand.Parameters.AddWithValue("@key", key ?? string.Empty);
                    sqlCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
                return false;
            }
        }

        /// <summary>
        /// Computes one check character for a string. Reading from the rightmost character
        /// leftward, each character is weighted by 2, 3, ... 7 and then 2 again. Its value is its
        /// 1-based position in the 27-character alphabet, while "0", "V", "-" and characters not in
        /// the alphabet count 0. The sum is reduced modulo 28. Remainders 0 and 1 give "V", and a
        /// remainder r from 2 to 27 gives the alphabet character at position 28 - r. For example,
        /// "C" has position 2 and weight 2, so the sum is 4 and the result is the 24th character.
        /// </summary>
        internal string CheckDigit(string syratoNumber)
        {
            var iPortionsGesamt = 0;
            var iMultiplikator = 2;
            var szSYRATOChar = string.Empty;
            const string syratoZahlen = "ACDEFGHKL123456789PRSTUWXYZ";
            try
            {
                // Upper-casing first makes the result the same for lower- and upper-case input,
                // because the alphabet lookup below is case-sensitive.
                syratoNumber = Strings.UCase(syratoNumber);
                for (var i = Strings.Len(syratoNumber); i >= 1; i += -1)
                {
                    var zeichen = Strings.Mid(syratoNumber, i, 1);
                    int iPortion;
                    if (string.Equals(zeichen, "0") || string.Equals(zeichen, "V") || string.Equals(zeichen, "-"))

                    {
                        iPortion = 0;
                    }
                    else
                    {
                        iPortion = Strings.InStr(1, syratoZahlen, zeichen, CompareMethod.Binary);
                    }

                    iPortionsGesamt = iPortionsGesamt + iPortion * iMultiplikator;
                    iMultiplikator += 1;
                    if (iMultiplikator > 7)
                    {
                        iMultiplikator = 2;
                    }
                }

                // The sum is an int, so the division truncates and this is the remainder modulo
                // 28. A sum of 60 gives 60 - 2 * 28 = 4.
                var iSYRATOZahl = iPortionsGesamt - Conversion.Int(iPortionsGesamt / 28) * 28;
                if (iSYRATOZahl == 0)
                {
                    szSYRATOChar = "V";
                }

                if (iSYRATOZahl == 1)
                {
                    szSYRATOChar = "V";
                }

                if (iSYRATOZahl > 1)
                {
                    szSYRATOChar = Strings.Mid(syratoZahlen, 28 - iSYRATOZahl, 1);

                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }

            return szSYRATOChar;
        }

        /// <summary>
        /// Reads a string as a base-27 number with the most significant character first. An
        /// alphabet character is worth its 1-based position, while "0", "-", "V" and characters not
        /// in the alphabet are zero digits. For example, "CA" gives 2 * 27 + 1 = 55. An empty
        /// string gives 0, and a null input throws inside the try, is logged, and also gives 0.
        /// </summary>
        internal int SYRATONumber2Decimal(string syratoNumber)
        {
            var num = 0;

            try
            {
                var syratoChars = "ACDEFGHKL123456789PRSTUWXYZ";
                var syratoBase = (double) syratoChars.Length;
                var sum = 0d;
                // The exponent starts at length - 1 for the leftmost character and drops by one as
                // each character is consumed.
                var i = syratoNumber.Length - 1;

                string currentValue = syratoNumber.ToUpper();

                while (currentValue.Length > 0)
                {
                    if (!currentValue.StartsWith("0") && !currentValue.StartsWith("-") && !currentValue.StartsWith("V"))
                    {
                        var value = (double) (int) Math.Pow(syratoBase, i);
                        value *= syratoChars.IndexOf(currentValue.Substring(0, Math.Min(1, currentValue.Length)), StringComparison.CurrentCultureIgnoreCase) + 1;
                        sum = Convert.ToInt32(sum + value);
                    }
                    // Math.Max(1, 0) is always 1, so this drops exactly the first character on
                    // each pass.
                    currentValue = currentValue.Substring(Math.Max(1, 0));
                    i -= 1;
                }

                num = (int) sum;
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);

            }

            return num;
        }

        /// <summary>
        /// Reports whether the value's string form parses as a double under the invariant culture,
        /// with any number style allowed.
        /// </summary>
        static private bool IsNumeric(object expression)
        {
            double d;
            return (double.TryParse(Convert.ToString(expression),
                System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo,
                out d));
        }


        /// <summary>
        /// Computes a modulo-11 check value. Text that does not parse as a number is first replaced
        /// by the decimal ASCII codes of its upper-cased characters. Those digits are weighted 2 to
        /// 7 from the right, cyclically, and the sum is reduced modulo 11. Remainders 0 and 1 give
        /// 0, and a larger remainder u gives 11 - u. For example, "A" becomes "65", the sum is 5 *
        /// 2 + 6 * 3 = 28, the remainder is 6, and the result is 5.
        /// </summary>
        internal int Modulo11(string t)
        {
            var iModulo = 0;

            try
            {
                if (!IsNumeric(t))
                {
                    var szZahl = string.Empty;
                    t = Strings.UCase(t);
                    for (var i = 1; i <= Strings.Len(t); i++)
                    {
                        // Conversion.Str puts a leading space before positive numbers, and Trim
                        // removes it so only digits are appended.
                        szZahl = szZahl + Strings.Trim(Conversion.Str(Strings.Asc(Strings.Mid(t, i, 1))));
                    }

                    t = szZahl;
                }

                var j = 2d;
                var z = 0d;
                for (var i = Strings.Len(t); i >= 1; i += -1)
                {
                    z = z + Conversion.Val(Strings.Mid(t, i, 1)) * j;
                    j++;
                    if (j > 7d)
                    {
                        j = 2d;
                    }
                }

                var u = z - Conversion.Int(z / 11d) * 11d;
                if (u == 0d)
                {
                    iModulo = 0;
                }

                if (u == 1d)
                {
                    iModulo = 0;
                }

                if (u > 1d)

                {
                    iModulo = 11 - Convert.ToInt32(u);
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }

            return iModulo;
        }

        /// <summary>
        /// Writes a number in base 27 using the same alphabet as SYRATONumber2Decimal, with "V" as
        /// the zero digit. Each pass divides by 27 and recovers the remainder from the fractional
        /// part. The added 0.5 rounds away floating-point error before truncating. For example, 29
        /// gives a remainder of 2 ("C") and then 1 ("A"), so the result is "AC". Zero and negative
        /// input give "V".
        /// </summary>
        internal string Decimal2SYRATONumber(int zahl)
        {
            var ganz = (double) zahl;
            string syratoZahl = string.Empty;
            try
            {
                var syratoBase = "ACDEFGHKL123456789PRSTUWXYZ".Length;
                while (ganz > 0)
                {
                    ganz /= syratoBase;
                    var rest = ganz - Conversion.Int(ganz);
                    rest *= syratoBase;
                    rest += 0.5;
                    rest = Conversion.Int(rest);
                    if (rest == 0d)
                    {
                        syratoZahl = "V" + syratoZahl;
                    }
                    else
                    {
                        syratoZahl = Strings.Mid("ACDEFGHKL123456789PRSTUWXYZ", Convert.ToInt32(rest), 1) + syratoZahl;
                    }

                    ganz = Conversion.Int(ganz);
                }

                if (string.Equals(syratoZahl, string.Empty))
                {
                    syratoZahl = "V";
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }

            return syratoZahl;
        }

        /// <summary>
        /// Returns the database server's current time so all clients share one clock. It falls back
        /// to the local DateTime.Now when the connection is not open, the query returns nothing, or
        /// the query throws.
        /// </summary>
        internal DateTime GetNow(SqlConnection connection)
        {
            if (connection == null || connection.State != ConnectionState.Open)
            {
                return DateTime.Now;
            }

            try
            {
                using (var sqlCommand = new SqlCommand("SELECT GetDate()", connection))
                {
                    var obj = sqlCommand.ExecuteScalar();
                    if ((obj != null) && !(obj == DBNull.Value))
                    {
                        return (DateTime) obj;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Maps each LicenseGetState to a German status text. Unknown and any unlisted value share
        /// the default text.
        /// </summary>
        internal static string GetLicenseGetStateText(LicenseGetState licenseState)
        {
            switch (licenseState)
            {
                case LicenseGetState.OK:
                    return "Lizenz erhalten";
                case LicenseGetState.NoFreeLicenses:
                    return "Alle Lizenzen belegt";
                case LicenseGetState.DateExpired:
                    return "Datum der Lizenz abgelaufen";
                case LicenseGetState.UserNotLoggedIn:
                    return "Benutzer nicht an der Dll angemeldet";
                case LicenseGetState.VerifyKeyInvalid:
                    return "VerifyKey ungültig";
                case LicenseGetState.UserNotAllowed:
                    return "Benutzer darf Lizenz nicht erhalten";
                case LicenseGetState.LicenseUnknown:
                    return "Lizenz im System nicht vorhanden";
                case LicenseGetState.NoVolumeLeft:
                    return "Volumen aufgebraucht";
                case LicenseGetState.SingleUserLicense:
                    return "Einzelplatz-Lizenz";
                case LicenseGetState.Unknown:
                default:
                    return "Lizent nicht erhalten";
            }
        }

        /// <summary>
        /// Clears the whole cache, not only this connection's entry, before generating and reading
        /// again. Both keys therefore come from one fresh database load: Generate loads and caches
        /// it, and Read then hits that cache.
        /// </summary>
        internal void StartsSecondVerifyWithCleanCache(SqlConnection connection, out string generatedKey, out string savedKey)
        {
            ClearAvailableLicensesCache();

            generatedKey = VerifyKey_Generate(connection);
            savedKey = VerifyKey_Read(connection);
        }

        /// <summary>
        /// Returns true when the generated and stored verify keys match. Cached rows can be up to a
        /// day old, so a first mismatch is retried once after reloading from the database, and only
        /// that second comparison decides the result.
        /// </summary>
        internal bool CheckVerifyKey(SqlConnection sqlConnection)
        {
            var generatedKey = VerifyKey_Generate(sqlConnection);
            var savedKey = VerifyKey_Read(sqlConnection);

            if (generatedKey != savedKey)
            {
                // Second try, reset cache
                StartsSecondVerifyWithCleanCache(sqlConnection, out generatedKey, out savedKey);
            }

            return string.Equals(generatedKey, savedKey);
        }

        /// <summary>
        /// Empties the cache for every connection. Setting the date to MinValue makes the next
        /// load, which sees an empty cache, stamp it with today.
        /// </summary>
        internal void ClearAvailableLicensesCache()
        {
            GlobalCache.AvailableLicenses.Clear();
            GlobalCache.CacheInitialized = DateTime.MinValue;
        }
    }

}
