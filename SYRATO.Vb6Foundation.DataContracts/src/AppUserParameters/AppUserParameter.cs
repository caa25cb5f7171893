/*
 * Data holders for user parameter values keyed by an application id and a parameter id, with the
 * same text, numeric and optional date values as the application and company variants.
 * GetFirstOrDefaultFromListUserParams pairs a key with a sequence of AppUserParameter items.
 * GetFirstOrDefaultUserParams pairs it with a connection string plus company and user ids. The
 * request types are read-only after construction, while AppUserParameter stays mutable.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.Vb6Foundation.DataContracts.AppUserParameters
{
    public class AppUserParameter
    {
        public AppUserParameter(int applicationId, int parameterId, string textValue, double numericValue, DateTime? dateValue)
        {
            ApplicationId = applicationId;
            ParameterId = parameterId;
            TextValue = textValue;
            NumericValue = numericValue;
            DateValue = dateValue;
        }

        /// <summary>
        /// Leaves the strings and the date null and NumericValue at 0 for filling through setters,
        /// which WriteAppUserParameter relies on because its constructors call this one implicitly.
        /// </summary>
        public AppUserParameter()
        {

        }

        public int ApplicationId { get; set; }
        public int ParameterId { get; set; }
        public string TextValue { get; set; }
        public double NumericValue { get; set; }
        public DateTime? DateValue { get; set; }
    }

    public class GetFirstOrDefaultFromListUserParams
    {
        public GetFirstOrDefaultFromListUserParams(int applicationId, int parameterId,
            IEnumerable<AppUserParameter> appUserParameters)
        {
            ApplicationId = applicationId;
            ParameterId = parameterId;
            // The sequence is stored by reference without a null check.
            AppUserParameters = appUserParameters;
        }

        public int ApplicationId { get; private set; }
        public int ParameterId { get; private set; }
        public IEnumerable<AppUserParameter> AppUserParameters { get; private set; }
    }

    public class GetFirstOrDefaultUserParams
    {
        /// <summary>
        /// The argument order is company id, then user id; since both are int, swapping them still
        /// compiles without any warning.
        /// </summary>
        public GetFirstOrDefaultUserParams(string vxsConnectionString, int companyId, int userId, int applicationId, int parameterId)
        {
            VxsConnectionString = vxsConnectionString;
            CompanyId = companyId;
            UserId = userId;
            ApplicationId = applicationId;
            ParameterId = parameterId;
        }

        public string VxsConnectionString { get; private set; }
        public int CompanyId { get; private set; }
        public int UserId { get; private set; }
        public int ApplicationId { get; private set; }
        public int ParameterId { get; private set; }
    }
}
