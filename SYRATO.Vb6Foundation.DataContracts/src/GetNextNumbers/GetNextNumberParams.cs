/*
 * Immutable request that names a connection string, a table and a field, with optional conditions
 * and a range size. The constructor rejects null for the three strings and stores everything else
 * as given.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.Vb6Foundation.DataContracts.GetNextNumbers
{
    public class GetNextNumberParams
    {
        #region Constructors

        /// <summary>
        /// A call with three arguments leaves conditions null and rangeSize at 1. rangeSize is not
        /// range-checked, so zero or negative values are stored unchanged.
        /// </summary>
        public GetNextNumberParams(string sqlConnectionString, string table, string field,
            IEnumerable<Condition> conditions = null, int rangeSize = 1)
        {
            if (sqlConnectionString == null)
            {
                throw new ArgumentNullException("sqlConnectionString");
            }
            // Only null is rejected for table and field; empty or whitespace strings pass.
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }
            _sqlConnectionString = sqlConnectionString;
            _table = table;
            _field = field;
            _rangeSize = rangeSize;
            _conditions = conditions;
        }

        #endregion Constructors

        #region Fields

        private readonly string _sqlConnectionString;
        private readonly string _table;
        private readonly string _field;
        private readonly int _rangeSize;
        /// <summary>
        /// This is null when no conditions were passed, so readers must handle null as well as an
        /// empty sequence.
        /// </summary>
        private readonly IEnumerable<Condition> _conditions;

        #endregion Fields

        #region Properties

        public string SqlConnectionString
        {
            get { return _sqlConnectionString; }
        }

        public string Table
        {
            get { return _table; }
        }

        public string Field
        {
            get { return _field; }
        }

        public int RangeSize
        {
            get { return _rangeSize; }
        }

        public IEnumerable<Condition> Conditions
        {
            get { return _conditions; }
        }

        #endregion Properties
    }
}
