/*
 * Administrative operations of the online license service, with no WCF attributes;
 * IOnlineLicenseService inherits them. They cover registrations, customers and additional
 * customers, and license CRUD. They also cover release fragments and release processes, client and
 * chart reports, warnings, customer notifications and database cleanup. Most per-customer calls
 * name the registration through an OsaSellezoDto. Calls that change licenses take a
 * LicenseChangeLogInfo beside their data.
 */
using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification;

namespace SYRATO.LicensingContracts_
{
    public interface IOnlineLicenseServiceSyrato
    {
        /// <summary>
        /// Fragments are addressed by Guid; customers join by int customer number, the same type
        /// GetCustomerNumbersWithoutFragment returns.
        /// </summary>
        void AddCustomersToFragment(Guid fragmentId, IReadOnlyList<int> customerNumbers);
        void AddRegistrationsToFragment(Guid fragmentId, RegistrationForReleaseManagement[] registrations);
        /// <summary>
        /// Returns no id; GetReleaseFragments is the listing operation declared here.
        /// </summary>
        void AddFragment(string name, int level);       
        /// <summary>
        /// AddLicense, DeleteLicense and UpdateLicense each take the DTO plus a
        /// LicenseChangeLogInfo and return a ProductLicenseInfoDto.
        /// </summary>
        ProductLicenseInfoDto AddLicense(ProductLicenseInfoDto productLicenseInfoDto, LicenseChangeLogInfo licenseChangeLogInfo);
        void ChangeFragmentActive(Guid id);
        ProductLicenseInfoDto DeleteLicense(ProductLicenseInfoDto productLicenseInfoDto, LicenseChangeLogInfo licenseChangeLogInfo);
        /// <summary>
        /// Unlike its neighbours, ValidateLicense takes no change log and returns nothing.
        /// </summary>
        void ValidateLicense(ProductLicenseInfoDto productLicenseInfoDto);
        void DeleteRegistration(OsaSellezoDto osaSellezoDto);
        Customer GetCustomer(OsaSellezoDto osaSellezoDto);
        CustomerEmails GetCustomerEmails(OsaSellezoDto osaSellezoDto);
        /// <summary>
        /// Keyed by int address id, as GetAdditionalCustomerInfoByAddressId is.
        /// </summary>
        Customer GetCustomerByAddressId(int addressId);
        /// <summary>
        /// Looks up by OSA/SELLEZO id together with customer number, not by address id.
        /// </summary>
        Customer GetCustomerByOsaSellezoIdAndCustomerNumber(AdditionalCustomerPerRegistrationDto additionalCustomerInfo);
        /// <summary>
        /// Takes a machine-level DTO, while the list operations below narrow a registration's
        /// clients by OS, product or product version.
        /// </summary>
        CustomerClientDto GetCustomerClientDetails(OsaSellezoMachineDto osaSellezoMachine);
        IEnumerable<CustomerClientDto> GetCustomerClients(OsaSellezoDto osaSellezo);
        IEnumerable<CustomerClientDto> GetCustomerClientsByOs(OsaSellezoOsDto osaSellezoOsDto);
        IEnumerable<CustomerClientDto> GetCustomerClientsByProduct(OsaSellezoProductDto osaSellezoProduct);
        IEnumerable<CustomerClientDto> GetCustomerClientsByProductVersion(OsaSellezoProductVersionDto osaSellezoProductVersion);
        IEnumerable<CustomerClientDto> GetCustomerClientsWithSyratoSoftware(OsaSellezoDto osaSellezo);
        /// <summary>
        /// Takes OsaSellezoIdWithDate, the same argument as GetCustomersSystemConfigurationByDate.
        /// </summary>
        IReadOnlyList<InstallReportData> GetCustomerInstallReports(OsaSellezoIdWithDate osaSellezoIdWithDate);
        IReadOnlyList<int> GetCustomerNumbersWithoutFragment();
        IReadOnlyList<ChartInformation> GetCustomerOsChartData(OsaSellezoDto osaSellezo);
        IReadOnlyList<ChartInformation> GetCustomerProductsChartData(OsaSellezoDto osaSellezo);
        IReadOnlyList<ChartInformation> GetCustomerProductVersionsChartData(OsaSellezoProductDto osaSellezoProduct);

        /// <summary>
        /// Release versions travel as strings. CancelReleaseProcess and CompleteReleaseProcess take
        /// no argument, so they act on process state the service keeps.
        /// </summary>
        void StartReleaseProcess(string versionNumber, string autoUpdateTestVersion, string userName);

        /// <summary>
        /// Returns the ReleaseLevel enum, whose default is NotSpecified = 0.
        /// </summary>
        ReleaseLevel GetCustomerReleaseLevel(OsaSellezoDto osaSellezoDto);
        string GetCustomersLatestSystemConfiguration(OsaSellezoDto osaSellezo);
        IReadOnlyList<ReportDate> GetCustomersReportHistory(OsaSellezoDto osaSellezo);
        string GetCustomersSystemConfigurationByDate(OsaSellezoIdWithDate osaSellezoIdWithDate);

        LicensePackageDto GetLicensePackage(OsaSellezoDto osaSellezoDto);
        IEnumerable<LicensePackageDto> GetLicensePackages(Guid osaId);
        IReadOnlyList<NetFramworkChartInformation> GetNetFrameworkVersionChartData(FilterDto filterDto);
        IEnumerable<RegistrationDto> GetOpenRegistrations();
        IReadOnlyList<ChartInformation> GetOsChartData(FilterDto filters);
        /// <summary>
        /// The null default is a C# optional parameter, so callers may omit the filter only when
        /// calling through this interface type.
        /// </summary>
        IReadOnlyList<ChartInformation> GetProductsChartData(FilterDto filters = null);
        IReadOnlyList<ChartInformation> GetProductVersionsChartData(FilterDto product);
        RegistrationDto GetRegistration(OsaSellezoDto osaSellezoDto);
        IEnumerable<RegistrationDto> GetRegistrations();
        IEnumerable<RegistrationDto> GetSimilarRegistrations(OsaSellezoCustomerIds osaSellezoCustomerIds);
        RegistrarDto GetRegistrar(OsaSellezoCustomerIds osaSellezoCustomerIds);
        IReadOnlyList<RegistrationDto> GetRegistrationsByFragment(Guid fragmentId);
        IEnumerable<RegistrationDto> GetRegistrationsByOs(string os, bool onlyActiveClients);
        IEnumerable<RegistrationDto> GetRegistrationsByProduct(string product);
        IEnumerable<RegistrationDto> GetRegistrationsByProductVersion(string product, string version);
        IEnumerable<RegistrationDto> GetRegistrationsByReleaseProcessProductVersion(string product, string version);
        IEnumerable<RegistrationDto> GetRegistrationsBySoftware(string softwareName);
        /// <summary>
        /// Obsolete without a message or error flag, so callers get only a compiler warning.
        /// </summary>
        [Obsolete]
        IEnumerable<RegistrationDto> GetRegistrationsBySql(string sql);
        IEnumerable<RegistrationDto> GetRegistrationsBySqlServerProductName(string sqlProductName);
        IReadOnlyList<ReleaseFragment> GetReleaseFragments();
        IReadOnlyList<ChartInformation> GetSoftwareChartData(FilterDto filters);
        IEnumerable<string> GetSoftwareSuggestions(string query);
        IReadOnlyList<SqlServerInfo> GetSqlChartData(FilterDto filterDto);
        IReadOnlyList<Systemrelease> GetWindowsReleases();
        IReadOnlyList<Warning> GetWarnings();
        void PrepareLicensePackage(PrepareLicensePackageDto prepareLicensePackageDto);
        void RemoveFragment(Guid id);
        /// <summary>
        /// The package goes to the registration given as targetOsaSellezoDto, with a change log entry.
        /// </summary>
        void TransferLicenses(LicensePackageDto productLicenseInfoDto, OsaSellezoDto targetOsaSellezoDto,
            LicenseChangeLogInfo licenseChangeLogInfo);
        ProductLicenseInfoDto UpdateLicense(ProductLicenseInfoDto productLicenseInfoDto, LicenseChangeLogInfo licenseChangeLogInfo);
        /// <summary>
        /// Names the license package by Guid; DeleteAllLicensesForRegistration also addresses a
        /// registration's licenses through a package Guid.
        /// </summary>
        void UpdateRegistration(RegistrationDto registrationDto, Guid licensePackageId);
        void UpdateRegistrationParts(RegistrationPartsDto registrationPartsDto);
        void UpdateRegistrations(IEnumerable<RegistrationDto> registrationsToUpdate);
        IReadOnlyList<AcceptanceProtocol> GetCustomersAcceptanceProtocols(OsaSellezoDto osaSellezoIds);
        AcceptanceProtocol GetAcceptanceProtocol(string id);
        void UpdateCustomerReleaseLevels(IReadOnlyList<CustomerWithAdressGroup> customerWithAdressGroups);
        /// <summary>
        /// Takes datatable search parameters and returns one response object rather than a plain
        /// list.
        /// </summary>
        CustomerAcceptanceProtocolResponse GetAllAcceptanceProtocols(DatatableSearchParams datatableSearchParams);
        void DisableRegistration(OsaSellezoDto osaSellezoIds);
        void ResetRegistration(OsaSellezoDto osaSellezoIds);
        /// <summary>
        /// Takes the changing user as a string, as WriteRegistrationLog does.
        /// </summary>
        void TransferRegistration(OsaSellezoTransferIds osaSellezoTransferIds, string changedBy);
        void TransferAdditionalCustomers(TransferAdditionalCustomerData transferAdditionalCustomerData);
        void WriteRegistrationLog(string changedBy, string action);
        ReleaseProcess GetActiveReleaseProcess();
        void ActivateAutoUpdateForReleaseProcessRegistrations();
        void RunWarnings();
        ReleaseProcess GetActiveReleaseProcessInfo();
        ReleaseProcess GetLastFinishedReleaseProcess();
        WindowsLifecycleInfo GetWindowsLifecycleInfo();

        IReadOnlyList<ChartInformation> GetOldOsChartData(FilterDto filters);
        IReadOnlyList<ChartInformation> GetNewOsChartData(FilterDto filters);
        /// <summary>
        /// GetAutoUpdateCount returns an int.
        /// </summary>
        void EnableAutoUpdateOnRandomlySelectedRegistrations();
        int GetAutoUpdateCount();
        void CancelReleaseProcess();
        void CompleteReleaseProcess();
        /// <summary>
        /// Warning results are fetched by Guid; RunWarnings takes no argument and UpdateWarning
        /// takes a whole Warning.
        /// </summary>
        IReadOnlyList<RegistrationDto> GetWarningResult(Guid guid);
        void UpdateWarning(Warning warning);
        void UpdateRegistrationEmails(IReadOnlyList<RegistrationDto> registrationWithEmail);
        /// <summary>
        /// Operations tied to a release process take the same pair of version strings: release
        /// candidate and auto-update test version.
        /// </summary>
        ReleaseProcess GetCustomerCountsByReleaseProcessVersion(string releaseCandidate, string autoUpdateTestVersion);
        IReadOnlyList<RegistrationDto> GetRegistrationsByReleaseProcessVersion(string releaseCandidate, string autoUpdateTestVersion);
        IReadOnlyList<ChartInformation> GetProductsVersionChartDataByReleaseProcessVersion(string releaseCandidate,
            string autoUpdateTestVersion);
        /// <summary>
        /// The bool chooses whether licenses with a date restriction are deleted.
        /// </summary>
        void DisableCustomersLicenses(OsaSellezoDto osaSellezoDto, LicenseChangeLogInfo licenseChangeLogInfo, bool deleteDateRestrictedLicenses);
        void AddLicenses(IEnumerable<ProductLicenseInfoDto> productLicenseInfoDtos, LicenseChangeLogInfo licenseChangeLogInfo);
        /// <summary>
        /// Nullable return, so callers must handle a registration with no init date.
        /// </summary>
        DateTime? GetLicenseInitDate(OsaSellezoDto osaSellezoDto);
        /// <summary>
        /// IsOsaAuthorized gives only a bool, while GetOsaAuthorizationInfo returns an
        /// AuthorizationInfo for the same Guid.
        /// </summary>
        bool IsOsaAuthorized(Guid osaId);
        AuthorizationInfo GetOsaAuthorizationInfo(Guid osaId);
        void SyncCountryFlagToOls(IReadOnlyList<EvsaNexDto> evsaNexDtos);
        void AddOrUpdatePermissionForCustomer(UpdatePermission updatePermission);
        void CleanDatabase(LicenseChangeLogInfo licenseChangeLogInfo);

        /// <summary>
        /// Notification settings are stored per int customer number; the maximum is a separate int
        /// saved and read by its own pair of calls.
        /// </summary>
        void SendCustomerNotification();
        void SendToPreselectedCustomers();
        void SaveCustomerNotificationSettings(CustomerNotificationSettings customerNotificationSettings);
        void SaveMaxCustomerNotification(int maxNotification);
        CustomerNotificationSettings GetCustomerNotificationSettings(int customerNumber);
        int GetMaxCustomerNotification();
        IReadOnlyList<RegistrationDto> GetExpiringLicenseDtos();
        IReadOnlyList<LicenseChangeLogDto> GetLicenseChangeLog(OsaSellezoDto osaSellezoDto);
        void DeleteClientsWhereLastRefreshGreaterThanThreeMonths();
        void DeleteInstallReportsWhereReportDateGreaterThanSixMonths();
        void AdaptiveIndexDefrag();
        void DeleteCustomerSystemConfigurationWhereCreateDateGreaterThanSixMonths();
        bool HasActiveLicense(HasActiveLicenseRequest hasActiveLicenseRequest);
        /// <summary>
        /// Takes the package Guid plus a change log, like the other license-changing operations.
        /// </summary>
        void DeleteAllLicensesForRegistration(Guid licensePackageId, LicenseChangeLogInfo licenseChangeLogInfo);
        void ChangeEndDateForAllLicensesOfRegistration(ChangeEndDateForAllLicensesOfRegistrationDto changeEndDateForAllLicensesOfRegistrationDto,
            LicenseChangeLogInfo licenseChangeLogInfo);
        /// <summary>
        /// Additional customers are read, saved and removed as AdditionalCustomerPerRegistrationDto
        /// values.
        /// </summary>
        IReadOnlyList<AdditionalCustomerPerRegistrationDto> GetAdditionalCustomersPerRegistration(AdditionalCustomerPerRegistrationDto registration);
        IReadOnlyList<AdditionalCustomerPerRegistrationDto> GetAllAdditionalCustomers();
        AdditionalCustomerPerRegistrationDto GetAdditionalCustomerInfoByAddressId(int addressId);
        /// <summary>
        /// Takes an EvsaNexDto, the type SyncCountryFlagToOls receives as a list.
        /// </summary>
        bool CheckIsCustomerRegisteredOrAdditionalCustomer(EvsaNexDto selectedEvsaNex);
        void SaveAdditionalCustomerNumberPerRegistration(AdditionalCustomerPerRegistrationDto selectedAdditionalCustomer);
        void RemoveAdditionalCustomerNumber(AdditionalCustomerPerRegistrationDto additionalCustomer);
        IReadOnlyList<CustomerConfiguredConnection> GetCustomerConfiguredConnections(OsaSellezoDto osaSellezoDto);
        CustomerSqlMaintenanceInformation GetCustomerSqlMaintenanceInformation(OsaSellezoDto osaSellezoDto);
    }
}
