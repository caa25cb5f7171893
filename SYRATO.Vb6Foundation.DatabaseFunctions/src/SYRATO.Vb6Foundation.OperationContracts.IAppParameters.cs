using System.Collections.Generic;
using SYRATO.Vb6Foundation.DataContracts.AppParameters;

namespace SYRATO.Vb6Foundation.OperationContracts
{
    /// <summary>
    /// Declares reading and writing of application parameters (ApplicationParameters); implemented
    /// by DatabaseFunctions_.AppParameters.
    /// </summary>
    public interface IAppParameters
    {
        IEnumerable<AppParameter> GetList(string vcsConnectionString);
        AppParameter GetFirstOrDefault(GetFirstOrDefaultParams getFirstOrDefaultParams);
        AppParameter GetFirstOrDefaultFromList(GetFirstOrDefaultFromListParams getFirstOrDefaultFromListParams);
        void SaveParameter(WriteAppParameters parameters);
    }
}
