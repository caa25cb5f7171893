/*
 * Supplies per-product license counts from a signed license package. The package is fetched
 * online, validated, saved to disk and cached, and the saved copy is used as a fallback. The
 * property loads the package lazily, and the public queries refetch it once its creation date is
 * no longer today, except within an hour of a failed online attempt. If neither source works, a
 * one-shot timer restarts the service. UseOldLicenseMethod separately asks the online service
 * which licensing mode applies and records the answer.
 */
namespace SYRATO.LicenseServer_
{
  using System;
  using System.Linq;
  using System.ServiceModel;
  using Common.Logging;
  using SYRATO.LicenseServer_.Abstractions;
  using SYRATO.LicensingContracts_;
  using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS;
  using SYRATO.SELLEZO.OperationContracts_;
  using SYRATO.SELLEZO.OperationContracts_.CQRS;
  using SYRATO.SELLEZO.SharedContracts_.DataContracts;
  using SYRATO.SELLEZO.SharedContracts_.Exceptions;
  using System.Net;

  internal class LicenseContingent : ILicenseContingent
  {
    private readonly IEvsaNex _evsaNex;
    private readonly IOnlineLicenseServiceSellezo _onlineLicenseServiceClient;
    private readonly ILicensePackageStore _licensePackageStore;
    private readonly ILicensePackageValidator _licensePackageValidator;
    private readonly ICommandProcessor _commandProcessor;
    private const string SellezoServerServiceName = "KSRSMCServer";
    private readonly ILog _log = LogManager.GetLogger<LicenseContingent>();
    private readonly IOnlineLicenseServiceSellezo _onlineLicenseService;
    private readonly IClock _clock;

    public LicenseContingent(
      IEvsaNex evsaNex,
      IOnlineLicenseServiceSellezo onlineLicenseServiceClient,
      ILicensePackageStore licensePackageStore,
      ILicensePackageValidator licensePackageValidator,
      IClock clock,
      ICommandProcessor commandProcessor,
      IOnlineLicenseServiceSellezo onlineLicenseService)
    {
      this._evsaNex = evsaNex;
      this._onlineLicenseServiceClient = onlineLicenseServiceClient;
      this._licensePackageValidator = licensePackageValidator;
      this._licensePackageStore = licensePackageStore;
      this._clock = clock;
      this._commandProcessor = commandProcessor;
      this._onlineLicenseService = onlineLicenseService;
    }

    /// <summary>
    /// Starts at DateTime.MinValue so the first refresh check always passes. It is set to now
    /// whenever the online fetch throws.
    /// </summary>
    private DateTime LastFailedUpdate { get; set; } = DateTime.MinValue;

    /// <summary>
    /// Also true when no package could be obtained, because the null-propagation compares null with
    /// a date. Reading the property here may itself trigger a fetch.
    /// </summary>
    private bool LicensePackageNotUpdatedToday()
    {
      return this.SignedLicensePackageDto?.LicensePackageDto.CreateDate.Date != this._clock.Today;
    }

    /// <summary>
    /// Example: after a failure at 10:00, a check at 10:30 gives false because 30 minutes is not
    /// more than one hour, and a check at 11:01 gives true.
    /// </summary>
    private bool UpdateDidNotFailRecently()
    {
      return this._clock.Now - this.LastFailedUpdate > Constants.LicenseRefreshWaitingPeriod;
    }

    private SignedLicensePackageDto _signedLicensePackageDto;

    /// <summary>
    /// A null cache triggers GetLicensePackage. The cache can still be null afterwards if both
    /// online and local loading fail.
    /// </summary>
    private SignedLicensePackageDto SignedLicensePackageDto
    {
      get
      {
        if (this._signedLicensePackageDto == null)
        {
          this.GetLicensePackage();
        }

        return this._signedLicensePackageDto;
      }
      set { this._signedLicensePackageDto = value; }
    }

    /// <summary>
    /// Throws FaultException when the machine identity can't be read. Online and local loading
    /// failures are logged rather than thrown.
    /// </summary>
    public void GetLicensePackage()
    {
      Guid osaId;
      string sellezoId;
      try
      {
        osaId = this._evsaNex.OsaId;
        sellezoId = this._evsaNex.SellezoId;
      }
      catch (ArgumentException ex)
      {
        throw new FaultException(ex.Message);
      }
      catch (Exception ex)
      {
        throw new FaultException("Der Rechner konnte nicht eindeutig identifiziert werden (" + ex.Message + ")");
      }

      try
      {
        // Any exception in this step, including a failed validation, switches to the local copy.
        this.GetValidLicensePackageOnline(new OsaSellezoDto(osaId, sellezoId));
      }
      catch (Exception e)
      {
        this._log.Warn(m => m("Fehler beim Abrufen des Lizenzpakets online"), e);
        // Recording the failure time makes the refresh checks wait an hour before the next online
        // attempt.
        this.LastFailedUpdate = this._clock.Now;

        try
        {
          this.GetValidLicensePackageLocal();

          if (this.SignedLicensePackageDto != null)
          {
            this._log.Info(m => m("Lokales Lizenzpaket erfolgreich abgerufen."));
          }
        }
        catch (Exception fileException)
        {
          this._log.Fatal(m => m("Fehler beim Lesen des Lizenzpakets lokal)"), fileException);

          //  Restart the service if no license package can be fetched.
          var restartService = new System.Timers.Timer(TimeSpan.FromMinutes(3).TotalMilliseconds) { AutoReset = false };
          // With AutoReset false the timer fires once. Its handler runs three minutes later on a
          // thread-pool thread.
          restartService.Elapsed += (sender, args) => RestartService(fileException.Message);
          restartService.Start();
        }
      }
    }

    /// <summary>
    /// Reports the fatal error to the online service before restarting. A failed transmission is
    /// only logged, so the restart still runs.
    /// </summary>
    private void RestartService(string errorMessage)
    {
      // signal OLS
      SellezoErrorInfo error = new SellezoErrorInfo
      {
        OsaId = this._evsaNex.OsaId,
        MachineName = string.Empty,
        SellezoId = this._evsaNex.SellezoId,
        Message = errorMessage,
        Type = "Fatal GetLicensePackage",
      };

      try
      {
        this._onlineLicenseService.TransmitSellezoErrorInfoMessage(error);
      }
      catch (Exception e)
      {
        this._log.Warn(m => m("Fehler beim Senden der Fehlerinformation an OLS."), e);
      }

      // restart service
      string command = "/C net stop \"" + SellezoServerServiceName + "\"" + "&" + "net start \"" + SellezoServerServiceName + "\"";
      // The single & makes CMD run net start after net stop returns, whether or not the stop
      // succeeded.
      System.Diagnostics.Process.Start("CMD.exe", command);
    }

    /// <summary>
    /// Returns false when no OSA id exists or when the online query fails. Any other identity error
    /// is logged, and the query goes ahead with an empty Guid and an empty string.
    /// </summary>
    public bool UseOldLicenseMethod()
    {
      Guid osaId = Guid.Empty;
      string sellezoId = string.Empty;
      var useOldLicenseMethod = false;

      try
      {
        osaId = this._evsaNex.OsaId;
        sellezoId = this._evsaNex.SellezoId;
      } 
      catch (ArgumentException ex)
      {
        throw new FaultException(ex.Message);
      }
      catch (OsaIdEmptyException soidee)
      {
        this._log.Warn(m => m("Es konnte keine Osa ID gefunden werden"), soidee);
        return false;
      }
      catch (Exception ex)
      {
        this._log.Error(m => m("Der Rechner konnte nicht eindeutig identifiziert werden ({0})", ex.Message), ex);
      }

      try
      {
        useOldLicenseMethod = this._onlineLicenseServiceClient.GetUseOldLicenseMethod(new OsaSellezoDto(osaId, sellezoId));

        try
        {
          // Stores the inverse of the answer. A failure here is logged and reported but does not
          // change the return value.
          _commandProcessor.Process(new WriteSellezoRequiredFlagCommand(!useOldLicenseMethod));
        }
        catch (Exception squle)
        {
          this._log.Warn(m => m("Fehler im {1} beim schreben der AppParameter in die VCS Datenbank. ({0})", squle.Message, nameof(WriteSellezoRequiredFlagCommand)), squle);
          this.SendInfoToOls(squle.Message);
        }
      }
      catch (Exception ex)
      {
        this._log.Warn(m => m("Fehler beim Abrufen der Option UseOldLicenseMethod ({0})", ex.Message), ex);
      }

      return useOldLicenseMethod;
    }

    /// <summary>
    /// Reports to the online service on a best-effort basis. Every exception, including one from
    /// reading the identity, is caught and logged.
    /// </summary>
    private void SendInfoToOls(string message)
    {
      try 
      {
        var errorInfo = new SellezoErrorInfo
        {
          MachineName = Dns.GetHostName(),
          Type = "WriteAppParameterError",
          Message = message,
          SellezoId = _evsaNex.SellezoId,
          OsaId = _evsaNex.OsaId
        };

        this._onlineLicenseServiceClient.TransmitSellezoErrorInfoMessage(errorInfo);
      }
      catch (Exception ex)
      {
        this._log.Error(m => m("Fehler beim Senden des Backup Fehlers an OLS."), ex);
      }
    }

    /// <summary>
    /// The package is saved and cached only after Validate returns, so an invalid download never
    /// replaces the stored file or the cache.
    /// </summary>
    private void GetValidLicensePackageOnline(OsaSellezoDto osaSellezoDto)
    {
      var signedLicensePackageDto = this._onlineLicenseServiceClient.GetSignedLicensePackage(osaSellezoDto);
      this._licensePackageValidator.Validate(signedLicensePackageDto);
      this._licensePackageStore.Save(signedLicensePackageDto);
      this.SignedLicensePackageDto = signedLicensePackageDto;
    }

    /// <summary>
    /// Nothing is saved here because the package came from the store. A missing or invalid file
    /// throws to the caller.
    /// </summary>
    private void GetValidLicensePackageLocal()
    {
      var signedLicensePackageDto = this._licensePackageStore.Load();
      this._licensePackageValidator.Validate(signedLicensePackageDto);
      this.SignedLicensePackageDto = signedLicensePackageDto;
    }

    /// <summary>
    /// Example: two infos for the product with counts 3 and 2, where only the first range contains
    /// now, give 3. A product with no matching info gives 0.
    /// </summary>
    public int CountLicenses(int productId)
    {
      if (this.UpdateDidNotFailRecently() && this.LicensePackageNotUpdatedToday())
      {
        this.GetLicensePackage();
      }

      if (this.SignedLicensePackageDto == null)
      {
        throw new FaultException("Es steht kein Lizenzpaket zur Verfügung, oder das Lizenzpaket ist ungültig.");
      }

      var now = this._clock.Now;

      return this.SignedLicensePackageDto.LicensePackageDto.ProductLicenseInfos
             .Where(info => info.ProductId == productId && info.TimeRangeStart <= now && now <= info.TimeRangeEnd)
             .Sum(info => info.LicenseCount);
    }

    /// <summary>
    /// Returns every product's entries, including those whose time range has ended or not yet
    /// begun, unlike CountLicenses.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ProductLicenseInfoDto> GetLicenseInfos()
    {
      if (this.UpdateDidNotFailRecently() && this.LicensePackageNotUpdatedToday())
      {
        this.GetLicensePackage();

      }

      if (this.SignedLicensePackageDto == null)
      {
        throw new FaultException("Es steht kein Lizenzpaket zur Verfügung, oder das Lizenzpaket ist ungültig.");
      }

      return this.SignedLicensePackageDto.LicensePackageDto.ProductLicenseInfos;
    }
  }
}
