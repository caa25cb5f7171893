/*
 * Describes license counts and infos per product, a license package fetch that takes no arguments
 * and returns nothing, and a flag for the old license method.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;

namespace SYRATO.LicenseServer_.Abstractions
{
	interface ILicenseContingent
	{
		int CountLicenses(int productId);

		IEnumerable<ProductLicenseInfoDto> GetLicenseInfos();

		void GetLicensePackage();

		bool UseOldLicenseMethod();
	}
}
