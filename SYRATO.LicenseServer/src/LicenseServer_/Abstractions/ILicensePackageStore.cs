/*
 * Persists a signed license package through Save and returns one through Load.
 */
using SYRATO.LicensingContracts_;

namespace SYRATO.LicenseServer_.Abstractions
{
	interface ILicensePackageStore
	{
		void Save(SignedLicensePackageDto signedLicensePackage);
		SignedLicensePackageDto Load();
	}
}
