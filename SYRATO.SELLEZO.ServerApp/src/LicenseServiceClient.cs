/*
 * Client-side proxy that satisfies three license interfaces by forwarding every call to the
 * license service. A single ChannelFactory is built per instance; each method creates a new
 * channel from it and hands that channel, with a lambda naming the matching operation, to
 * ChannelHelper.Execute, whose result is returned unchanged. Arguments reach the service through
 * the lambda's closure, and nothing is validated, cached or transformed here.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class LicenseServiceClient : ILicenseService, ILicenseAssignment, ILicenseInfo
    {
        /// <summary>
        /// Field initializer, so the factory is built when the client is constructed and then
        /// reused by every method; an exception while building it is thrown from the constructor.
        /// </summary>
        private readonly ChannelFactory<ILicenseService> _licenseServiceChannelFactory = ChannelFactoryBuilder.GetPipeFactory<ILicenseService>(ServiceAddresses.LicenseServicePipeUri);

        public void AssignLicense(int productId, Guid userId)
        {
            // A fresh channel per call means no channel proxy is shared between calls or threads.
            ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.AssignLicense(productId, userId));
        }

        public void RemoveLicenseAssignment(int productId, Guid userId)
        {
            ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.RemoveLicenseAssignment(productId, userId));
        }

        public void RemoveAllLicenseAssignments(Guid userId)
        {
            ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.RemoveAllLicenseAssignments(userId));
        }

        /// <summary>
        /// Unlike RemoveAllLicenseAssignments it takes no user id; which assignments are cleared is
        /// left to the service.
        /// </summary>
        public void ClearLicenseAssignments()
        {
            ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.ClearLicenseAssignments());
        }

        public RegistrationStatus RegisterSellezoLicenseServer()
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.RegisterSellezoLicenseServer());
        }

        public bool TestOlsConnection()
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.TestOlsConnection());
        }

        public void CreateVcsGuid()
        {
            ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.CreateVcsGuid());
        }

        public void DownloadLicenses()
        {
            ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.DownloadLicenses());
        }

        /// <summary>
        /// The OsaRegistration is passed through without any check in this method.
        /// </summary>
        public RegistrationStatus RegisterOsa(OsaRegistration osaRegistration)
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.RegisterOsa(osaRegistration));
        }

        public RegistrationDto GetRegistration()
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.GetRegistration());
        }

        public int CountAssignedLicenses(int productId)
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.CountAssignedLicenses(productId));
        }

        public ProductLicenseInfoWithAssignmentDto GetProductLicenseInfoWithAssignments(int productId)
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.GetProductLicenseInfoWithAssignments(productId));
        }

        /// <summary>
        /// The sequence is passed back as the service returned it; no copy or filtering happens in
        /// this method.
        /// </summary>
        public IEnumerable<LicenseAssignmentDto> GetUserLicenseAssignments(Guid userId)
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.GetUserLicenseAssignments(userId));
        }

        public IEnumerable<int> GetLicensedProducts(Guid userId)
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.GetLicensedProducts(userId));
        }

        public IEnumerable<ProductLicenseInfoDto> GetLicenseInfos()
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.GetLicenseInfos());
        }

        public int CountLicenses(int productId)
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.CountLicenses(productId));
        }

        /// <summary>
        /// The flag is fetched from the service on every call rather than cached.
        /// </summary>
        public bool UseOldLicenseMethod()
        {
            return ChannelHelper.Execute(_licenseServiceChannelFactory.CreateChannel(), x => x.UseOldLicenseMethod());
        }
    }
}
