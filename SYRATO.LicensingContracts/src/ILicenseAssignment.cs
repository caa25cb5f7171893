/*
 * WCF service contract that pairs int product ids with user Guids. It can assign or remove one
 * pairing, drop all pairings of one user, or call ClearLicenseAssignments, which takes no user or
 * product.
 */
using System;
using System.ServiceModel;

namespace SYRATO.LicensingContracts_
{
    [ServiceContract]
    public interface ILicenseAssignment
    {
        [OperationContract]
        void AssignLicense(int productId, Guid userId);

        [OperationContract]
        void RemoveLicenseAssignment(int productId, Guid userId);

        [OperationContract]
        void RemoveAllLicenseAssignments(Guid userId);

        [OperationContract]
        void ClearLicenseAssignments();
    }
}
