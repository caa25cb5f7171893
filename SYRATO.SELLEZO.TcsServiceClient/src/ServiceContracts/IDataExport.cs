/*
 * WCF contract for exporting user accounts as TcsUserDto sequences, in a plain variant and a full
 * variant, both named as covering active accounts.
 */
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;

namespace SYRATO.SELLEZO.TcsServiceClient.ServiceContracts
{
    [ServiceContract]
    public interface IDataExport
    {
        [OperationContract]
        IEnumerable<TcsUserDto> ExportActiveUserAccounts();

        [OperationContract]
        IEnumerable<TcsUserDto> ExportActiveFullUserAccounts();
    }
}
