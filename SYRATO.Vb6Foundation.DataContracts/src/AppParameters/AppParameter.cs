/*
 * Data holders for parameter values keyed by an application id and a parameter id, with a text
 * value, a numeric value and an optional date value. GetFirstOrDefaultFromListParams pairs such a
 * key with a sequence of AppParameter items. GetFirstOrDefaultParams pairs it with a connection
 * string only, without the company and address ids of the same-named classes in the
 * AppCompanyParameters namespace. The request types are read-only after construction.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.Vb6Foundation.DataContracts.AppParameters
{
    public class AppParameter
    {
        /// <summary>
        /// Leaves the strings and the date null and the number 0, so the setters can fill the
        /// object.
        /// </summary>
        public AppParameter()
        {

        }

        public AppParameter(int applicationId, int parameterId, string textValue, double numericValue, DateTime? dateValue)
        {
            ApplicationId = applicationId;
            ParameterId = parameterId;
            TextValue = textValue;
            NumericValue = numericValue;
            DateValue = dateValue;
        }

        public int ApplicationId { get; set; }
        public int ParameterId { get; set; }
        public string TextValue { get; set; }
        public double NumericValue { get; set; }
        public DateTime? DateValue { get; set; }
    }

    /// <summary>
    /// Shares its name with the class in the AppCompanyParameters namespace, so code that imports
    /// both namespaces must qualify which one it means.
    /// </summary>
    public class GetFirstOrDefaultFromListParams
    {
        public GetFirstOrDefaultFromListParams(int applicationId, int parameterId,
            IEnumerable<AppParameter> appParameters)
        {
            ApplicationId = applicationId;
            ParameterId = parameterId;
            AppParameters = appParameters;
        }

        public int ApplicationId { get; private set; }
        public int ParameterId { get; private set; }
        public IEnumerable<AppParameter> AppParameters { get; private set; }
    }

    public class GetFirstOrDefaultParams
    {
        /// <summary>
        /// Takes no company or address ids and checks none of its arguments.
        /// </summary>
        public GetFirstOrDefaultParams(string vxsConnectionString, int applicationId, int parameterId)
        {
            VxsConnectionString = vxsConnectionString;
            ApplicationId = applicationId;
            ParameterId = parameterId;
        }

        public string VxsConnectionString { get; private set; }
        public int ApplicationId { get; private set; }
        public int ParameterId { get; private set; }
    }
}
