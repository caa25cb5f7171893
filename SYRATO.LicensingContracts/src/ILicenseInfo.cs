/*
 * WCF contract for reading license state. It returns per-product info with its assignments, a
 * user's assignments and licensed product ids, all product infos and a per-product count. It also
 * exposes the UseOldLicenseMethod flag, which ILicenseServiceSignalR declares as well.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace SYRATO.LicensingContracts_
{
    [ServiceContract]
    public interface ILicenseInfo
    {
        [OperationContract]
        ProductLicenseInfoWithAssignmentDto GetProductLicenseInfoWithAssignments(int productId);

        [OperationContract]
        IEnumerable<LicenseAssignmentDto> GetUserLicenseAssignments(System.Guid userId);

        [OperationContract]
        IEnumerable<int> GetLicensedProducts(System.Guid userId);

        [OperationContract]
        IEnumerable<ProductLicenseInfoDto> GetLicenseInfos();

        [OperationContract]
        int CountLicenses(int productId);

        [OperationContract]
        bool UseOldLicenseMethod();
    }
}
