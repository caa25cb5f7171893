/*
 * Extends the company parameter value with a connection string, company and address ids and a
 * username, so one object carries both the value and the context that goes with it.
 */
using System;

namespace SYRATO.Vb6Foundation.DataContracts.AppCompanyParameters
{
    public class WriteAppCompanyParameter : AppCompanyParameter
    {
        /// <summary>
        /// Leaves every added field at its default, with null strings and zero ids, for filling
        /// through the setters.
        /// </summary>
        public WriteAppCompanyParameter()
        {
        }

        /// <summary>
        /// The inherited properties are set through their setters after the base parameterless
        /// constructor has run, and nothing is validated.
        /// </summary>
        public WriteAppCompanyParameter(string connectionString, int companyId, int addressId,
            int applicationId, int parameterId, string username, string textValue, double numericValue, DateTime? dateValue)
        {
            ConnectionString = connectionString;
            CompanyId = companyId;
            AddressId = addressId;
            ApplicationId = applicationId;
            ParameterId = parameterId;
            Username = username;
            TextValue = textValue;
            NumericValue = numericValue;
            DateValue = dateValue;
        }

        public string ConnectionString { get; set; }
        public int CompanyId { get; set; }
        public int AddressId { get; set; }
        public string Username { get; set; }
    }
}
