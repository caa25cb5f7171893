/*
 * Immutable settings that identify an application by connection string, id, name and type. The
 * checks run once in the constructor, so every instance holds a non-null connection string and a
 * non-blank name of at most 50 characters.
 */
using System;

namespace SYRATO.Vb6Foundation.DataContracts.AppLog
{
    public class AppLogParams
    {
        #region Constructors

        public AppLogParams(string sqlConnectionString, int applicationId, string appName, ApplicationType applicationType)
        {
            // Only null is rejected here; an empty connection string is accepted.
            if (sqlConnectionString == null)
            {
                throw new ArgumentNullException("sqlConnectionString");
            }
            // Null, empty and whitespace-only names are all rejected with an ArgumentException
            // that names appName.
            if (string.IsNullOrWhiteSpace(appName))
            {
                throw new ArgumentException("Ein Applikations-Name muss angegeben werden.", "appName");
            }
            _sqlConnectionString = sqlConnectionString;
            _applicationId = applicationId;
            // Longer names are cut to their first 50 characters, so a 60-character name keeps
            // characters 0 to 49. This runs after the blank test, so appName cannot be null here.
            if (appName.Length > 50) appName = appName.Substring(0, 50);
            _appName = appName;
            _applicationType = applicationType;
        }

        #endregion Constructors

        #region Fields

        private readonly string _sqlConnectionString;
        private readonly int _applicationId;
        private readonly string _appName;
        private readonly ApplicationType _applicationType;

        #endregion Fields

        #region Properties

        public string SqlConnectionString
        {
            get { return _sqlConnectionString; }
        }

        public int ApplicationId
        {
            get { return _applicationId; }
        }

        public string AppName
        {
            get { return _appName; }
        }

        public ApplicationType ApplicationType
        {
            get { return _applicationType; }
        }

        #endregion Properties
    }
}
