/*
 * Extends the user parameter value from the AppUserParameters namespace with a connection string,
 * user and company ids and a username, even though this class sits in the AppParameters namespace.
 */
using System;

namespace SYRATO.Vb6Foundation.DataContracts.AppParameters
{
    public class WriteAppUserParameter : AppUserParameters.AppUserParameter
    {
        public WriteAppUserParameter()
        {
        }

        /// <summary>
        /// All nine arguments are copied in as given; the inherited ones go through the base
        /// setters after the parameterless base constructor has run.
        /// </summary>
        public WriteAppUserParameter(string connectionString, int userId, int companyId, string username,
            int applicationId, int parameterId, string textValue, double numericValue, DateTime? dateValue)
        {
            ConnectionString = connectionString;
            UserId = userId;
            CompanyId = companyId;
            Username = username;
            ApplicationId = applicationId;
            ParameterId = parameterId;
            TextValue = textValue;
            NumericValue = numericValue;
            DateValue = dateValue;
        }

        public string Username { get; set; }
        public string ConnectionString { get; set; }
        public int UserId { get; set; }
        public int CompanyId { get; set; }
    }
}
