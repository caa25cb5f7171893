/*
 * Data holders for parameter values keyed by an application id and a parameter id, with a text
 * value, a numeric value and an optional date value. GetFirstOrDefaultFromListParams pairs such a
 * key with a sequence of AppCompanyParameter items. GetFirstOrDefaultParams pairs the same key
 * with a connection string plus company and address ids. Both request types set their values once
 * in the constructor and expose them read-only, while AppCompanyParameter itself stays fully
 * mutable.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.Vb6Foundation.DataContracts.AppCompanyParameters
{
    public class AppCompanyParameter
    {
        public AppCompanyParameter(int applicationId, int parameterId, string textValue, double numericValue, DateTime? dateValue)
        {
            ApplicationId = applicationId;
            ParameterId = parameterId;
            TextValue = textValue;
            NumericValue = numericValue;
            DateValue = dateValue;
        }

        /// <summary>
        /// The parameterless constructor leaves TextValue and DateValue null and NumericValue at 0,
        /// so the object can be filled through the setters instead.
        /// </summary>
        public AppCompanyParameter()
        {
        }

        public int ApplicationId { get; set; }
        public int ParameterId { get; set; }
        public string TextValue { get; set; }
        public double NumericValue { get; set; }
        /// <summary>
        /// Null means no date is set; NumericValue has no such empty state and defaults to 0.
        /// </summary>
        public DateTime? DateValue { get; set; }
    }

    public class GetFirstOrDefaultFromListParams
    {
        public GetFirstOrDefaultFromListParams(int applicationId, int parameterId,
            IEnumerable<AppCompanyParameter> appCompanyParameters)
        {
            ApplicationId = applicationId;
            ParameterId = parameterId;
            // The sequence is stored by reference without a null check, so later changes to the
            // underlying collection show through this property.
            AppCompanyParameters = appCompanyParameters;
        }

        public int ApplicationId { get; private set; }
        public int ParameterId { get; private set; }
        public IEnumerable<AppCompanyParameter> AppCompanyParameters { get; private set; }
    }

    public class GetFirstOrDefaultParams
    {
        public GetFirstOrDefaultParams(string vxsConnectionString, int companyId, int addressId, int applicationId,
            int parameterId)
        {
            // No argument is validated; a null connection string or zero ids pass through
            // unchanged.
            VxsConnectionString = vxsConnectionString;
            CompanyId = companyId;
            AddressId = addressId;
            ApplicationId = applicationId;
            ParameterId = parameterId;
        }

        public string VxsConnectionString { get; private set; }
        public int CompanyId { get; private set; }
        public int AddressId { get; private set; }
        public int ApplicationId { get; private set; }
        public int ParameterId { get; private set; }
    }
}
