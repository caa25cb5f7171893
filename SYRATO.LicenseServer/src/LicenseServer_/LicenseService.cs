/*
 * Hosts the license server as a WCF service and hands almost every operation to one of the
 * injected collaborators. Assignment changes go to _licenseAssignment, assignment counts go to
 * _licenseAssignmentInfo, and license totals and infos go to _licenseInfo. Registration first
 * resets the cache in _evsaNex, then builds a RegistrationDto from its osa and SELLEZO ids and
 * sends it to the online license service. For a server registration that succeeds, a license
 * package download follows through _licenseUpdate. The constructor runs that registration once and
 * swallows any failure. Apart from its injected references the class holds no state of its own.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.LicenseServer_.Abstractions;

namespace SYRATO.LicenseServer_
{
	/// <summary>
	/// Single instance mode means one object serves every call, and Multiple concurrency lets those
	/// calls run in parallel on it, so each collaborator is used concurrently.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	class LicenseService : ILicenseService, ILicenseAssignment, ILicenseInfo
	{
		private readonly ILog _log;
		private readonly ILicenseAssignment _licenseAssignment;
		private readonly ILicenseAssignmentInfo _licenseAssignmentInfo;
		private readonly ILicenseInfo _licenseInfo;
		private readonly IOnlineLicenseServiceSellezo _onlineLicenseService;
		private readonly ILicenseUpdate _licenseUpdate;
		private readonly IEvsaNex _evsaNex;
		private readonly ILicenseConverter _licenseConverter;

		/// <summary>
		/// Registration runs only after every field is assigned, because
		/// RegisterSellezoLicenseServer reads _evsaNex, _onlineLicenseService and _licenseUpdate.
		/// </summary>
		public LicenseService(ILicenseAssignment licenseAssignment, ILicenseAssignmentInfo licenseAssignmentInfo, ILicenseInfo licenseInfo, IOnlineLicenseServiceSellezo onlineLicenseService, ILicenseUpdate licenseUpdate, IEvsaNex evsaNex, ILicenseConverter licenseConverter)
		{
			_licenseAssignment = licenseAssignment;
			_licenseAssignmentInfo = licenseAssignmentInfo;
			_licenseInfo = licenseInfo;
			_onlineLicenseService = onlineLicenseService;
			_licenseUpdate = licenseUpdate;
			_evsaNex = evsaNex;
			_licenseConverter = licenseConverter;
			_log = LogManager.GetLogger<LicenseService>();


			// Any exception from the registration or the download after it is logged as a warning
			// and dropped, so the service is still constructed. A non-success status that comes
			// back without an exception is not logged at all.
			try
			{
				RegisterSellezoLicenseServer();
			}
			catch (Exception e)
			{
				_log.Warn(m => m("Fehler bei der Registrierung."), e);
			}
		}

		/// <summary>
		/// Reads the ids from _evsaNex without calling ResetEvsaNexCache first, unlike both
		/// register methods.
		/// </summary>
		public RegistrationDto GetRegistration()
		{
			return new RegistrationDto()
			{
				OsaId = _evsaNex.OsaId,
				SellezoId = _evsaNex.SellezoId,
				Description = _evsaNex.GetDescription
			};
		}

		public RegistrationStatus RegisterOsa(OsaRegistration osaRegistration)
		{
			// The cache is reset first so that the current SELLEZO id is read for the new
			// registration.
			_evsaNex.ResetEvsaNexCache();
			// The osa id comes from the caller, not from _evsaNex. The parts are joined with ", ",
			// so Name "A", Street "B", Postal "1" and City "C" give "A, B, 1, C".
			var regDto = new RegistrationDto
			{
				OsaId = osaRegistration.Osa,
				SellezoId = _evsaNex.SellezoId,
				Description = string.Join(", ", osaRegistration.Name, osaRegistration.Street, osaRegistration.Postal, osaRegistration.City),
			};

			// Unlike RegisterSellezoLicenseServer, a successful registration here does not download a
			// license package.
			return _onlineLicenseService.RegisterSellezoLicenseServer(regDto);
		}

		/// <summary>
		/// Exceptions from the cache reset, the registration or the download reach the caller; only
		/// the constructor catches them.
		/// </summary>
		public RegistrationStatus RegisterSellezoLicenseServer()
		{
			_evsaNex.ResetEvsaNexCache();

			var regDto = new RegistrationDto
			{
				OsaId = _evsaNex.OsaId,
				SellezoId = _evsaNex.SellezoId,
				Description = _evsaNex.GetDescription
			};

			var result = _onlineLicenseService.RegisterSellezoLicenseServer(regDto);
			// Only Success triggers a download. Any other status is returned without touching the
			// license package.
			if (result == RegistrationStatus.Success)
			{
				_licenseUpdate.DownloadLicensePackage();
			}

			return result;
		}

		public void CreateVcsGuid()
		{
			_evsaNex.CreateVcsGuid();
		}

		public bool TestOlsConnection()
		{
			return _onlineLicenseService.TestOlsConnection();
		}

		public void DownloadLicenses()
		{
			_licenseUpdate.DownloadLicensePackage();
		}

		/// <summary>
		/// Assignment counts come from _licenseAssignmentInfo, while license totals and infos below
		/// come from _licenseInfo, which is a separate collaborator.
		/// </summary>
		public int CountAssignedLicenses(int productId)
		{
			return _licenseAssignmentInfo.CountAssignedLicenses(productId);
		}

		public ProductLicenseInfoWithAssignmentDto GetProductLicenseInfoWithAssignments(int productId)
		{
			return _licenseInfo.GetProductLicenseInfoWithAssignments(productId);
		}

		public IEnumerable<LicenseAssignmentDto> GetUserLicenseAssignments(Guid userId)
		{
			return _licenseInfo.GetUserLicenseAssignments(userId);
		}

		public IEnumerable<int> GetLicensedProducts(Guid userId)
		{
			return _licenseInfo.GetLicensedProducts(userId);
		}

		public IEnumerable<ProductLicenseInfoDto> GetLicenseInfos()
		{
			return _licenseInfo.GetLicenseInfos();
		}

		public int CountLicenses(int productId)
		{
			return _licenseInfo.CountLicenses(productId);
		}

		/// <summary>
		/// Any exception returns false, so a caller cannot tell a failed lookup from an answer of
		/// "no".
		/// </summary>
		public bool UseOldLicenseMethod()
		{
			try
			{
				// Uses the ids currently held by _evsaNex without resetting its cache.
				return _onlineLicenseService.GetUseOldLicenseMethod(new OsaSellezoDto(_evsaNex.OsaId, _evsaNex.SellezoId));
			}
			catch (Exception e)
			{
				_log.Warn(m => m("Fehler mein Abruf der Methode {0}", nameof(UseOldLicenseMethod)), e);
				return false;
			}
		}

		/// <summary>
		/// The assignment methods do no checks of their own and pass their arguments straight to
		/// _licenseAssignment.
		/// </summary>
		public void AssignLicense(int productId, Guid userId)
		{
			_licenseAssignment.AssignLicense(productId, userId);
		}

		public void RemoveLicenseAssignment(int productId, Guid userId)
		{
			_licenseAssignment.RemoveLicenseAssignment(productId, userId);
		}

		public void RemoveAllLicenseAssignments(Guid userId)
		{
			_licenseAssignment.RemoveAllLicenseAssignments(userId);
		}

		public void ClearLicenseAssignments()
		{
			_licenseAssignment.ClearLicenseAssignments();
		}
	}
}
