/*
 * Tracks which user holds which product license and checks each assignment against the per-product
 * license count from the contingent. Assignments are read from the store into an in-memory list on
 * first use. Every later add or remove is written to the store and mirrored in that list, which
 * then serves all counts and lookups. A product's free count is its licensed count minus its
 * assignments. A negative value means more assignments than licenses: the product is then hidden
 * from user queries and HasLicense throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using SYRATO.LicenseServer_.Abstractions;
using SYRATO.LicensingContracts_;

namespace SYRATO.LicenseServer_ {
	class LicenseAssignmentManager : ILicenseAssignment, ILicenseAssignmentInfo, ILicenseInfo, ILicenseUpdate {
		private readonly ILicenseAssignmentStore _licenseAssignmentStore;
		private readonly ILicenseContingent _licenseContingent;
		private List<LicenseAssignmentDto> _licenseAssignments;

		/// <summary>
		/// Loads the store's assignments on first access and keeps them, so changes made in the
		/// store by other code are not picked up later.
		/// </summary>
		private List<LicenseAssignmentDto> LicenseAssignments {
			get {
				return _licenseAssignments
					?? (_licenseAssignments = _licenseAssignmentStore.GetLicenseAssignments().ToList());
			}
		}

		public LicenseAssignmentManager(
			ILicenseAssignmentStore licenseAssignmentStore,
			ILicenseContingent licenseContingent
		) {
			_licenseAssignmentStore = licenseAssignmentStore;
			_licenseContingent = licenseContingent;
		}

		public ProductLicenseInfoWithAssignmentDto GetProductLicenseInfoWithAssignments(int productId) {
			// First throws when the contingent has no info for the product, so an unknown
			// productId fails instead of returning an empty result.
			var productLicenseInfo = _licenseContingent.GetLicenseInfos().First(x => x.ProductId == productId);
			return new ProductLicenseInfoWithAssignmentDto {
				ProductLicenseInfo = productLicenseInfo,
				ProductLicenseAssignment = LicenseAssignments.Where(x => x.ProductId == productId).ToArray()
			};
		}

		public IEnumerable<LicenseAssignmentDto> GetUserLicenseAssignments(Guid userId) {
			// Assignments are dropped while their product is over-assigned, but zero free still
			// counts as licensed. For example, 5 licenses and 6 assignments give -1, which hides
			// all six.
			return LicenseAssignments.Where(
				assignment => assignment.UserId == userId
			).Where(
				assignment => CountAssignableLicenses(assignment.ProductId) >= 0
			).ToArray();
		}

		public IEnumerable<int> GetLicensedProducts(Guid userId) {
			return LicenseAssignments.Where(x => x.UserId == userId)
				.Select(x => x.ProductId).ToArray()
				.Where(productId => CountAssignableLicenses(productId) >= 0).ToArray();
		}

		public IEnumerable<ProductLicenseInfoDto> GetLicenseInfos() {
			var licenseInfos = _licenseContingent.GetLicenseInfos().ToArray();
			foreach (var productLicenseInfo in licenseInfos) {
				// AssignedCount is set on the objects read from the contingent, and the returned
				// array holds those same objects.
				productLicenseInfo.AssignedCount = CountAssignedLicenses(productLicenseInfo.ProductId);
			}

			return licenseInfos;
		}

		public int CountLicenses(int productId) {
			return _licenseContingent.CountLicenses(productId);
		}

		public bool UseOldLicenseMethod() {
			return _licenseContingent.UseOldLicenseMethod();
		}

		public int CountAssignedLicenses(int productId) {
			return LicenseAssignments.Count(
				assignment => assignment.ProductId == productId
			);
		}

		public bool HasLicense(Guid userId, int productId) {
			// Over-assignment is reported as a FaultException, which WCF sends to the client,
			// before the user's membership is checked.
			if (CountAssignableLicenses(productId) < 0) {
				throw new FaultException($"Für das Produkt {productId} sind zu viele Lizenzen zugeordnet.");
			}

			return LicenseAssignments.Any(
				assignment => assignment.UserId == userId
					&& assignment.ProductId == productId
			);
		}

		public void AssignLicense(int productId, Guid userId) {
			// Assigning an existing pair does nothing, so repeated calls use no extra license.
			if (AssignmentExists(userId, productId)) {
				return;
			}

			// Needs at least one free license. With 3 licensed and 3 assigned the result is 0 and
			// the call throws.
			if (CountAssignableLicenses(productId) <= 0) {
				throw new FaultException($"Es ist keine freie Lizenz für das Produkt {productId} vorhanden.");
			}

			// The store is written before the cached list, so if the store call throws, the cache
			// stays unchanged.
			_licenseAssignmentStore.Add(productId, userId);
			LicenseAssignments.Add(new LicenseAssignmentDto(productId, userId));
		}

		private bool AssignmentExists(Guid userId, int productId) {
			return LicenseAssignments.FirstOrDefault(
				entry => entry.UserId == userId
					&& entry.ProductId == productId
			) != null;
		}

		/// <summary>
		/// Goes negative when the contingent's count falls below the existing assignments.
		/// </summary>
		private int CountAssignableLicenses(int productId) {
			var licenseCount = _licenseContingent.CountLicenses(productId);
			var countAssignedLicenses = CountAssignedLicenses(productId);
			return licenseCount - countAssignedLicenses;
		}

		public void RemoveLicenseAssignment(int productId, Guid userId) {
			var licenseAssignment = LicenseAssignments.FirstOrDefault(entry => entry.UserId == userId && entry.ProductId == productId);
			if (licenseAssignment == null) {
				return;
			}

			// The store is updated before the cache, the same order as in AssignLicense.
			_licenseAssignmentStore.Remove(productId, userId);
			LicenseAssignments.Remove(licenseAssignment);
		}

		public void RemoveAllLicenseAssignments(Guid userId) {
			// ToList takes a snapshot of the matches, so the cached list is not changed while it
			// is being enumerated.
			var removeLicense = LicenseAssignments.Where(x => x.UserId == userId).ToList();

			if (!removeLicense.Any()) {
				return;
			}

			// The store removes everything in one call, then each snapshot entry is removed from
			// the cache.
			_licenseAssignmentStore.RemoveAll(userId);
			removeLicense.ForEach(assignment => {
				LicenseAssignments.Remove(assignment);
			});
		}

		public void ClearLicenseAssignments() {
			_licenseAssignmentStore.Clear();
			LicenseAssignments.Clear();
		}

		/// <summary>
		/// The result of GetLicensePackage is discarded.
		/// </summary>
		public void DownloadLicensePackage() {
			_licenseContingent.GetLicensePackage();
		}
	}
}
