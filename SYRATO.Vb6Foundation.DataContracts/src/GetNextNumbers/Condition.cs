/*
 * Pairs a field name with an integer value; the name is validated and both values are fixed at
 * construction.
 */
using System;

namespace SYRATO.Vb6Foundation.DataContracts.GetNextNumbers
{
    public class Condition
    {
        #region Fields

        private readonly string _fieldName;
        private readonly int _fieldValue;

        #endregion Fields

        #region Constructors

        public Condition(string fieldName, int fieldValue)
        {
            // Empty and whitespace-only names are rejected as well as null, but all three cases
            // throw ArgumentNullException rather than ArgumentException.
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }
            _fieldName = fieldName;
            _fieldValue = fieldValue;
        }

        #endregion Constructors

        #region Properties

        public string FieldName
        {
            get { return _fieldName; }
        }

        public int FieldValue
        {
            get { return _fieldValue; }
        }

        #endregion Properties

        /// <summary>
        /// Renders the pair without spaces or quotes; for example, name "Id" and value 7 give Id=7.
        /// </summary>
        public override string ToString()
        {
            return _fieldName + "=" + _fieldValue;
        }
    }
}
