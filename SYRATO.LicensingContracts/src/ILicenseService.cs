/*
 * Combined WCF contract that inherits every operation of ILicenseAssignment and ILicenseInfo. It
 * adds registering with the license server, downloading licenses, testing the OLS connection and
 * CreateVcsGuid.
 */
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.LicensingContracts_
{
    [ServiceContract]
    public interface ILicenseService : ILicenseAssignment, ILicenseInfo
    {
        [OperationContract]
        RegistrationStatus RegisterSellezoLicenseServer();

        [OperationContract]
        void DownloadLicenses();

        /// <summary>
        /// Sits beside CountLicenses from ILicenseInfo; both take the same int product id.
        /// </summary>
        [OperationContract]
        int CountAssignedLicenses(int productId);

        [OperationContract]
        RegistrationStatus RegisterOsa(OsaRegistration osaRegistration);

        [OperationContract]
        RegistrationDto GetRegistration();

        [OperationContract]
        bool TestOlsConnection();

        [OperationContract]
        void CreateVcsGuid();
    }
}
