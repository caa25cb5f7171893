/*
 * Extends an application parameter value with a connection string and a username.
 */
using System;

namespace SYRATO.Vb6Foundation.DataContracts.AppParameters
{
    public class WriteAppParameters : AppParameter
    {
        public WriteAppParameters()
        {
        }

        /// <summary>
        /// dateValue is optional and defaults to null, so callers with only text and numeric values
        /// can omit it; no argument is checked.
        /// </summary>
        public WriteAppParameters(string connectionString, int applicationId, int parameterId, string username, string textValue,
            double numericValue, DateTime? dateValue = null)
        {
            ConnectionString = connectionString;
            ApplicationId = applicationId;
            ParameterId = parameterId;
            TextValue = textValue;
            NumericValue = numericValue;
            DateValue = dateValue;
            Username = username;
        }

        public string ConnectionString { get; set; }
        public string Username { get; set; }
    }
}
