/*
 * Operations the SELLEZO4 clients call on the license web service. They fetch a signed license
 * package or the license method flag, register the license server, and report client, system,
 * install, backup, error, update and TSE data. Lookups name the caller's registration through
 * OsaSellezoDto. Most Transmit operations return void; TransmitSystemInformation,
 * TransmitBasicSystemInformation and TransmitInstallReport return a bool instead.
 */
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;

namespace SYRATO.LicensingContracts_
{
    /// <summary>
    /// This file contains "SELLEZO methods" for backward compatibility with former WCF version of LicensWebservice.
    /// These methods are used by the SELLEZO4 clients so they may not be used by other processes/apps.
    /// </summary>
    [ServiceContract]
    public interface IOnlineLicenseServiceSellezo
    {
        /// <summary>
        /// The SELLEZO4 clients depend on these names and signatures, so renaming or changing a
        /// parameter breaks them.
        /// </summary>
        [OperationContract]
        SignedLicensePackageDto GetSignedLicensePackage(OsaSellezoDto osaSellezoDto);

        /// <summary>
        /// ILicenseService has a parameterless operation of the same name; this one takes a
        /// RegistrationDto, and both return RegistrationStatus.
        /// </summary>
        [OperationContract]
        RegistrationStatus RegisterSellezoLicenseServer(RegistrationDto registrationDto);

        [OperationContract]
        bool TransmitSystemInformation(CustomerSystemInformationDto customerSystemInfo);

        [OperationContract]
        bool TransmitBasicSystemInformation(CustomerBasicSystemInformationDto customerSystemInfo);

        /// <summary>
        /// Same name, bool result and empty parameter list as TestOlsConnection on ILicenseService.
        /// </summary>
        [OperationContract]
        bool TestOlsConnection();

        [OperationContract]
        string GetClientsHash(OsaSellezoDto osaSellezoDto);

        [OperationContract]
        void TransmitClientsWithoutSellezo(UpdateCustomerInfoDto updateCustomerInfoDto);

        [OperationContract]
        void TransmitClientWithSyratoSoftwareDifferences(ClientWithSyratoSoftwareDifferencesDto clientWithSyratoSoftwareDifferencesDto);

        [OperationContract]
        void TransmitClientWithOsa(ClientWithOsa clientWithOsa);

        [OperationContract]
        void TransmitCustomerSystemConfiguration(CustomerSystemConfigurationDto customerSystemConfigurationDto);

        [OperationContract]
        bool TransmitInstallReport(CustomerInstallReportData reportData);

        [OperationContract]
        void TransmitAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol);

        [OperationContract]
        void TransmitConvertedLicenses(LicensePackageDto licensePackage);

        /// <summary>
        /// Shares its bool flag name with UseOldLicenseMethod on ILicenseInfo, but here the flag is
        /// read for the registration given by OsaSellezoDto.
        /// </summary>
        [OperationContract]
        bool GetUseOldLicenseMethod(OsaSellezoDto osaSellezoDto);

        [OperationContract]
        string GetCustomerCountry(OsaSellezoDto osaSellezoDto);

        [OperationContract]
        void TransmitAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo);

        [OperationContract]
        void TransmitDatabaseBackupMessage(DatabaseBackupInfo backupInfo);

        [OperationContract]
        void TransmitDatabaseBackupInformations(SqlMaintenanceInformationsDto maintenanceInformations);

        [OperationContract]
        void TransmitSellezoErrorInfoMessage(SellezoErrorInfo sellezoErrorInfo);

        [OperationContract]
        void TransmitEmptyDatabaseNameInfo(EmptyDatebaseNameInfo emptyDatebaseNameInfo);

        [OperationContract]
        void TransmitSqlServerDnsResolveError(SqlServerDnsResolveFailtureInfo sqlServerDnsResolveFailtureInfo);

        [OperationContract]
        void TransmitDidUdpBroadcastAnswer(OsaSellezoMachineVersionDto osaSellezoMachineVersionDto);

        [OperationContract]
        void TransmitDifferingSellezoIds(DifferingSellezoIds differingSellezoIds);

        [OperationContract]
        void TransmitBackupUpdateReadyStatus(SqlUpdateReadyDto serverUpdateReady);

        /// <summary>
        /// The only operation here that takes a sequence, so a batch of protocols arrives in one
        /// call.
        /// </summary>
        [OperationContract]
        void TransmitTseArchiveProtocols(IEnumerable<TseArchiveProtocolDto> tseArchiveProtocols);

        [OperationContract]
        void TransmitAvailableUpdatesInfo(AvailableUpdatesInfo availableUpdatesInfo);

        [OperationContract]
        void TransmitCustomerEmailAddresses(CustomerEmails customerEmails);
    }
}
