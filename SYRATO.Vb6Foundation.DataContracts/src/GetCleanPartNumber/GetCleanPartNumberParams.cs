/*
 * Read-only pair of an input string and a sequence of strings, both fixed at construction.
 */
using System.Collections.Generic;

namespace SYRATO.Vb6Foundation.DataContracts.GetCleanPartNumber
{
    public class GetCleanPartNumberParams
    {
        /// <summary>
        /// Neither argument is checked, so either may be null. The sequence is kept by reference,
        /// so a lazy sequence is only enumerated when a caller reads it.
        /// </summary>
        public GetCleanPartNumberParams(string numberString, IEnumerable<string> stringsToEliminate)
        {
            _numberString = numberString;
            _stringsToEliminate = stringsToEliminate;
        }

        #region fields

        private readonly string _numberString;
        private readonly IEnumerable<string> _stringsToEliminate;

        #endregion fields

        public string NumberString
        {
            get { return _numberString; }
        }

        public IEnumerable<string> StringsToEliminate
        {
            get { return _stringsToEliminate; }
        }
    }
}
