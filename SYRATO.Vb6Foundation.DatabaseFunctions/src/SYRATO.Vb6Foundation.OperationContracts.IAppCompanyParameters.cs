using System.Collections.Generic;
using SYRATO.Vb6Foundation.DataContracts.AppCompanyParameters;

namespace SYRATO.Vb6Foundation.OperationContracts
{
    /// <summary>
    /// Declares reading and writing of company parameters (ApplicationParaComp); implemented by
    /// DatabaseFunctions_.AppCompanyParameters.
    /// </summary>
    public interface IAppCompanyParameters
    {
        IEnumerable<AppCompanyParameter> GetList(SYRATO.Vb6Foundation.DataContracts.GetListParams getListParams);
        AppCompanyParameter GetFirstOrDefault(GetFirstOrDefaultParams getFirstOrDefaultParams);
        AppCompanyParameter GetFirstOrDefaultFromList(GetFirstOrDefaultFromListParams getFirstOrDefaultFromListParams);
        void SaveParameter(WriteAppCompanyParameter writeAppCompanyParameter);
    }
}
