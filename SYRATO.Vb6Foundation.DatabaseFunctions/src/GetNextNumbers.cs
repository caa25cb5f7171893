using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    /// <summary>
    ///     Provides a function to retrieve sequential free whole numbers from a table. The existing storage mechanism
    ///     'SystemCounter' which is only capable of storing on column of a table is still used, but now also extended
    ///     with new optional conditions to go way beyond one schema and column only.
    /// </summary>
    public static class GetNextNumbers
    {
        /// <summary>
        ///     Gets a free range with the bouds of the next whole number. That range can be used within a method where
        ///     a whole object structure needs to be stored (in parts) in a SQL-database using a range of numbers.
        /// </summary>
        /// <param name="getNextNumberParams">The parameters which define the range to get</param>
        /// <returns>Returns the free range with its bounds (inclusive)</returns>
        public static RangeBounds GetNextNumber(GetNextNumberParams getNextNumberParams)
        {
            if (getNextNumberParams == null)
            {
                throw new ArgumentNullException(nameof(getNextNumberParams));
            }

            // Caps the read-and-update loop at 100 attempts; after that the method gives up and
            // throws, so a busy counter never makes it spin forever.
            int getTry = 0;
            var sqlConnection = new SqlConnection(getNextNumberParams.SqlConnectionString);
            // A single command object is reused for every statement, each step overwriting
            // CommandText; its 2-second timeout makes a blocked statement fail fast and count as
            // one attempt.
            var sqlCommand = new SqlCommand(string.Empty, sqlConnection) { CommandTimeout = 2 };
            string tableWithField = TableWithField(getNextNumberParams.Table, getNextNumberParams.Field);

            try
            {
                sqlConnection.Open();

                // Every failure inside an attempt (timeout, duplicate insert, cast error) is
                // swallowed and simply retried, so the caller only ever sees the final exception
                // below.
                while (getTry < 100) // it's not negative to have a limit
                {
                    getTry++;

                    try
                    {
                        int currentNumber;
                        var valueFromCounter = CheckForSystemCounterRecord(sqlCommand, tableWithField, getNextNumberParams.Conditions);

                        if (valueFromCounter == null || valueFromCounter == DBNull.Value) // no initial value (record) in SystemCounter yet?
                        {
                            currentNumber = GetMaxValueFromTable(sqlCommand, getNextNumberParams.Table, getNextNumberParams.Field, getNextNumberParams.Conditions);
                            // Two sessions can both find no record and both insert; whatever this
                            // leads to, an exception here is swallowed below and the next attempt
                            // reads the counter again.
                            AddMaxValueToSystemCounter(sqlCommand, tableWithField, currentNumber, getNextNumberParams.Conditions);
                        }
                        else
                        {
                            // A non-null counter value is cast straight to int, so SyCoFieldValue
                            // must come back as an int; any other type throws, is swallowed below
                            // and uses up one attempt.
                            currentNumber = (int)valueFromCounter;
                        }

                        // get next number by adding size of the requested 'chunk'
                        int nextNumber = currentNumber + getNextNumberParams.RangeSize;

                        // The update matches only while SyCoFieldValue still equals currentNumber,
                        // so exactly one of several racing sessions gets 1 row back; the others
                        // get 0 and loop to read the new value.
                        if (UpdateMaxValueInSystemCounter(sqlCommand, nextNumber, tableWithField, currentNumber, getNextNumberParams.Conditions) == 1)
                        {
                            // actually incremented by this session 
                            return new RangeBounds(minimum: currentNumber + 1, maximum: nextNumber);
                        }
                    }

                    catch
                    {
                    }
                }
            }

            finally
            {
                // Runs on both success and failure, so the connection is always released before
                // returning or throwing.
                if (sqlConnection.State != System.Data.ConnectionState.Closed) { sqlConnection.Close(); }
                sqlConnection.Dispose();
            }

            throw new Exception("Es konnte kein neuer Zählerwert ermittelt werden.");
        }

        /// <summary>
        ///     Gets a string which combines table and field with a dot. The result is limited to 75 characters.
        /// </summary>
        /// <param name="table">Table name</param>
        /// <param name="field">Column name</param>
        /// <returns>The combination in all lower case, cut to the maximum length</returns>
        internal static string TableWithField(string table, string field)
        {
            if (string.IsNullOrWhiteSpace(table))
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }

            string tableFieldName = (table + "." + field).ToLower();

            // This one table and field pair is rejected outright, so it can never be numbered
            // through this counter.
            if (tableFieldName == "mainprocess.maprprocessid")
            {
                throw new Exception("Diese Funktion darf für das Feld 'MaPrProcessId' nicht mehr verwendet werden.");
            }

            // The key is cut to 75 characters, so two long names that share their first 75
            // characters end up using the same counter.
            return tableFieldName.Length > 75 ? tableFieldName.Substring(0, 75) : tableFieldName;
        }

        /// <summary>
        ///     Tries to get the current value from 'SystemCounter' for a special combination of table and field (or block). This
        ///     is the 'current' value at the moment the query runs.
        /// </summary>
        /// <param name="sqlCommand">The SQL command to use for database operation</param>
        /// <param name="tableWithField">Indicator for the table and field, for which the value is read</param>
        /// <param name="conditions">Optional combination of conditions which further indicate the value is identifies on</param>
        /// <returns>Current value from 'SystemCounter'</returns>
        internal static object CheckForSystemCounterRecord(System.Data.IDbCommand sqlCommand, string tableWithField, IEnumerable<Condition> conditions = null)
        {
            if (sqlCommand == null)
            {
                throw new ArgumentNullException(nameof(sqlCommand));
            }

            if (string.IsNullOrWhiteSpace(tableWithField))
            {
                throw new ArgumentNullException(nameof(tableWithField));
            }

            GetConditionValues(conditions, out int condition, out string nCondition);
            // A single quote is doubled before it goes into the literal; condition and nCondition
            // come from GetConditionValues, where nCondition is already quoted.
            sqlCommand.CommandText = "SELECT SyCoFieldValue FROM SystemCounter WHERE SyCoTableFieldName = '" + tableWithField.Replace("'", "''") + "' AND SyCoCondition = " + condition + " AND SyCoNCondition = " + nCondition;
            return sqlCommand.ExecuteScalar();
        }

        /// <summary>
        ///     Determines the highest value out of a table.
        /// </summary>
        /// <param name="sqlCommand">>The SQL command to use for database operation</param>
        /// <param name="table">Schema in which the query takes place</param>
        /// <param name="field">Column which is used to calculate the maximum value out of</param>
        /// <param name="conditions">Optional combination of conditions which further indicate the value is identifies on</param>
        /// <returns>0 or the maximum value from the table</returns>
        internal static int GetMaxValueFromTable(System.Data.IDbCommand sqlCommand, string table, string field, IEnumerable<Condition> conditions = null)
        {
            if (sqlCommand == null)
            {
                throw new ArgumentNullException(nameof(sqlCommand));
            }

            if (string.IsNullOrWhiteSpace(table))
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException(nameof(field));
            }

            // Closing brackets are doubled so names are quoted as identifiers; the cast to int
            // fails for values that do not fit in an int.
            sqlCommand.CommandText = "SELECT CAST(MAX([" + field.Replace("]", "]]") + "]) as int) FROM [" + table.Replace("]", "]]") + "]";

            if (conditions != null)
            {
                // 'dirty' hasten of execution
                conditions = conditions.ToList();
                // The same conditions that select the counter record also filter the MAX query, so
                // each condition set starts from its own maximum.
                sqlCommand.CommandText += " WHERE " + GetConditionsOrderedDelimitedWithAnd(conditions);
            }

            int currentNumber;
            object valueFromTable = sqlCommand.ExecuteScalar();

            if (valueFromTable == null || valueFromTable == DBNull.Value)
            {
                currentNumber = 0;
            }

            else
            {
                // A negative or absent maximum is turned into 0, so the first range for an empty
                // table starts at 1.
                currentNumber = (int)valueFromTable < 0 ? 0 : (int)valueFromTable;
            }

            return currentNumber;
        }

        /// <summary>
        ///     Adds a value which an already existing value in 'SystemCounter' could be initialized
        ///     later. Meaning that only one sessions should do this.
        /// </summary>
        /// <param name="sqlCommand">The SQL command to use for database operation</param>
        /// <param name="tableWithField">Indicator for the table or block, to set 'empty speaking'</param>
        /// <param name="currentNumber">Current value, which is used for the 'update' later</param>
        /// <param name="conditions">Optional combination of conditions which further indicate the value is identifies on</param>
        internal static void AddMaxValueToSystemCounter(System.Data.IDbCommand sqlCommand, string tableWithField, int currentNumber, IEnumerable<Condition> conditions = null)
        {
            if (sqlCommand == null)
            {
                throw new ArgumentNullException(nameof(sqlCommand));
            }

            if (string.IsNullOrWhiteSpace(tableWithField))
            {
                throw new ArgumentNullException(nameof(tableWithField));
            }

            GetConditionValues(conditions, out int condition, out string nCondition);
            sqlCommand.CommandText = "INSERT INTO SystemCounter (SyCoTableFieldName, SyCoCondition, SyCoFieldValue, SyCoNCondition) VALUES ('" + tableWithField.Replace("'", "''") + "', " + condition + ", " + currentNumber + ", " + nCondition + ")";
            sqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        ///     Does the update and with the where condition the multi session switch.
        /// </summary>
        /// <param name="sqlCommand">The SQL command to use for database operation</param>
        /// <param name="nextNumber">The next number to set in database, forming the new upper bound of the identified (mostly primary key) range</param>
        /// <param name="tableWithField">Indicator for the table or block, to set 'empty speaking'</param>
        /// <param name="currentNumber">Previous value, which is used for the 'test' which is implicit of update which then tells the state (is there a concurrent session)</param>
        /// <param name="conditions">Optional combination of conditions which further indicate the value is identifies on</param>
        /// <returns>Number of affected rows (1 means - already certain - the returned long value</returns>
        internal static int UpdateMaxValueInSystemCounter(System.Data.IDbCommand sqlCommand, int nextNumber, string tableWithField, int currentNumber, IEnumerable<Condition> conditions = null)
        {
            if (sqlCommand == null)
            {
                throw new ArgumentNullException(nameof(sqlCommand));
            }

            if (string.IsNullOrWhiteSpace(tableWithField))
            {
                throw new ArgumentNullException(nameof(tableWithField));
            }

            GetConditionValues(conditions, out int condition, out string nCondition);
            sqlCommand.CommandText = "UPDATE SystemCounter SET SyCoFieldValue = " + nextNumber + " WHERE SyCoTableFieldName = '" + tableWithField.Replace("'", "''") + "' AND SyCoCondition = " + condition + " AND SyCoFieldValue = " + currentNumber + " AND SyCoNCondition = " + nCondition;
            return sqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Maps the conditions onto the two key columns: with none, both stay neutral (0 and
        /// empty); with one, its FieldValue goes into SyCoCondition; with two or more, their
        /// sorted, joined text goes into SyCoNCondition.
        /// </summary>
        internal static void GetConditionValues(IEnumerable<Condition> conditions, out int condition, out string nCondition)
        {
            if (conditions != null)
            {
                var myConditions = conditions.ToList();

                if (myConditions.Count > 1)
                {
                    condition = 0;
                    nCondition = "'" + GetConditionsOrderedDelimitedWithSemicolon(myConditions).Replace("'", "''") + "'";
                }

                else
                {
                    // An empty but non-null sequence reaches this branch, and First then throws.
                    condition = myConditions.First().FieldValue;
                    nCondition = "''";
                }
            }

            else
            {
                condition = 0;
                nCondition = "''";
            }
        }

        /// <summary>
        ///     Gets a string of conditions to use inside a WHERE clause for a query to set database. The conditions will be delimited by 'and'.
        /// </summary>
        /// <param name="conditions">The conditions</param>
        /// <returns>The condition which can be used inside the WHERE clause</returns>
        internal static string GetConditionsOrderedDelimitedWithAnd(IEnumerable<Condition> conditions)
        {
            if (conditions == null)
            {
                throw new ArgumentNullException(nameof(conditions));
            }

            // Sorting and lower-casing make the result the same whatever order the caller passes
            // the conditions in. Aggregate throws on an empty sequence.
            return conditions
            .Select(condition => condition.ToString())
            .OrderBy(condition => condition)
            .Aggregate((first, next) => first + " and " + next)
            .ToLower();
        }

        /// <summary>
        ///     Gets a string of conditions to use inside a WHERE clause for a query to set database. The conditions will delimited by ';'.
        /// </summary>
        /// <param name="conditions">The conditions</param>
        /// <returns>The condition which can be used inside the WHERE clause</returns>
        internal static string GetConditionsOrderedDelimitedWithSemicolon(IEnumerable<Condition> conditions)
        {
            if (conditions == null)
            {
                throw new ArgumentNullException(nameof(conditions));
            }

            // The same sorting is used here so the stored key stays stable; example: "b=2" and
            // "a=1" both give "a=1;b=2".
            return conditions
                .Select(condition => condition.ToString())
                .OrderBy(condition => condition)
                .Aggregate((first, next) => first + ";" + next)
                .ToLower();
        }
    }
}
