/*
 * Builds a license package from the licenses held by the local license manager and sends it to the
 * online license service. The package is tagged with this machine's OSA and SELLEZO ids.
 */
namespace SYRATO.LicenseServer_
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Common.Logging;
  using SYRATO.LicensingContracts_;
  using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
  using SYRATO.SELLEZO.OperationContracts_;
  using SYRATO.SELLEZO.OperationContracts_.CQRS;

  internal class LicenseConverter : ILicenseConverter
  {
    private readonly ILog _log = LogManager.GetLogger<LicenseConverter>();
    private readonly IQueryProcessor _queryProcessor;
    private readonly IOnlineLicenseServiceSellezo _onlineLicenseService;
    private readonly IEvsaNex _evsaNex;

    public LicenseConverter(IQueryProcessor queryProcessor, IOnlineLicenseServiceSellezo onlineLicenseService, IEvsaNex evsaNex)
    {
      this._queryProcessor = queryProcessor;
      this._onlineLicenseService = onlineLicenseService;
      this._evsaNex = evsaNex;
    }

    /// <summary>
    /// Always returns true. A failed query or transmission is logged as a warning and not rethrown.
    /// </summary>
    public bool ConvertLicenses()
    {
      try
      {
        List<LicenseInfoWithUserRestrictionDto> licenses = _queryProcessor.Process<List<LicenseInfoWithUserRestrictionDto>>(new GetLicensesFromLicenseManagerQuery());
        // One package id is shared by the package and every ProductLicenseInfo inside it, linking
        // them through LicensePackageId. Each info still gets its own fresh Id.
        Guid licensePackageId = Guid.NewGuid();

        // Version 1 is the only version LicensePackageValidator accepts. CreateDate is today's
        // date at midnight.
        LicensePackageDto licensePackage = new LicensePackageDto
        {
          Id = licensePackageId,
          CreateDate = DateTime.Today,
          OsaId = this._evsaNex.OsaId,
          SellezoId = this._evsaNex.SellezoId,
          Version = 1,

          ProductLicenseInfos = licenses.Select(x => new ProductLicenseInfoDto
          {
            ProductId = x.LicenseInfo.ProductId,
            Id = Guid.NewGuid(),
            ProductName = x.LicenseInfo.ProductName,
            LicenseCount = x.LicenseInfo.LicenseCount,
            LicensePackageId = licensePackageId,
            KindOfLicense = x.LicenseInfo.KindOfLicense,
            TimeRangeStart = x.LicenseInfo.TimeRangeStart,
            TimeRangeEnd = x.LicenseInfo.TimeRangeEnd,
            LicenseNote = x.LicenseInfo.LicenseNote
          }).ToList()
        };

        _onlineLicenseService.TransmitConvertedLicenses(licensePackage);
      }
      catch (Exception ex)
      {
        this._log.Warn("Error in LicenseConverter", ex);
      }

      return true;
    }
  }
}
