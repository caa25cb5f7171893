/*
 * Declares a WCF contract for reading license assignments (a count per product and a check for one
 * user and product). It also declares a separate storage interface that lists assignments, adds or
 * removes one, removes all of a user's assignments, or clears them all.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.LicensingContracts_;

namespace SYRATO.LicenseServer_.Abstractions
{
	[ServiceContract]
	interface ILicenseAssignmentInfo
	{
		[OperationContract]
		int CountAssignedLicenses(int productId);

		[OperationContract]
		bool HasLicense(Guid userId, int productId);
	}

	interface ILicenseAssignmentStore
	{
		IEnumerable<LicenseAssignmentDto> GetLicenseAssignments();
		void Add(int productId, Guid userId);
		void Remove(int productId, Guid userId);
		void RemoveAll(Guid userId);
		void Clear();
	}
}
