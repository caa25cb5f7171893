/*
 * Declares a single check of a signed license package that returns no value.
 */
using SYRATO.LicensingContracts_;

namespace SYRATO.LicenseServer_.Abstractions
{
	interface ILicensePackageValidator
	{
		void Validate(SignedLicensePackageDto signedLicensePackageDto);
	}
}
