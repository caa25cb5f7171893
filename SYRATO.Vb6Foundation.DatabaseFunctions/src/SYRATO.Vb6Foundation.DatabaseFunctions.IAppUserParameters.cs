/*
 * Declares a contract for per-user application parameters: listing them, picking the first match
 * directly or from a list, and saving one, each driven by a single parameter object.
 */
using System.Collections.Generic;
using SYRATO.Vb6Foundation.DataContracts.AppParameters;
using SYRATO.Vb6Foundation.DataContracts.AppUserParameters;

namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    public interface IAppUserParameters
    {
        IEnumerable<AppUserParameter> GetList(SYRATO.Vb6Foundation.DataContracts.GetUserListParams getUserListParams);
        AppUserParameter GetFirstOrDefault(GetFirstOrDefaultUserParams getFirstOrDefaultUserParams);
        AppUserParameter GetFirstOrDefaultFromList(GetFirstOrDefaultFromListUserParams getFirstOrDefaultFromListUserParams);
        /// <summary>
        /// Saving takes a WriteAppUserParameter, a different type from the AppUserParameter the
        /// read members return.
        /// </summary>
        void SaveParameter(WriteAppUserParameter parameter);

    }
}
