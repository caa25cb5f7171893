/*
 * Builds a serializable command around a LicensePackageDto and routes construction through a
 * static factory that rejects null.
 */
using System;
using System.Runtime.Serialization;

using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddConvertedLicensesCommand : ICommand
    {
        /// <summary>
        /// Private, so outside code must go through Create and its null check.
        /// </summary>
        private AddConvertedLicensesCommand(LicensePackageDto licensePackage)
        {
            LicensePackage = licensePackage;
        }

        [DataMember]
        public LicensePackageDto LicensePackage { get; }

        public static AddConvertedLicensesCommand Create(LicensePackageDto licensePackage)
        {
            // Example: Create(null) throws ArgumentNullException naming licensePackage, while any
            // non-null package is wrapped as given.
            if (licensePackage == null)
            {
                throw new ArgumentNullException(nameof(licensePackage));
            }

            return new AddConvertedLicensesCommand(licensePackage);
        }
    }
}
