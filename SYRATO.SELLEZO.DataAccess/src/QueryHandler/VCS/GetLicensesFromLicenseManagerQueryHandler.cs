/*
 * Turns the active licenses returned by IDbLicenseFunctionsProxy into
 * LicenseInfoWithUserRestrictionDto objects. The constructor reads the "Licenses" common
 * configuration from the PCSv2 client once and keeps the deserialized LicenseModule list, which
 * Handle uses only to look up display names. Each license is mapped through GetKindOfLicense,
 * GetLicenseTextFromId, GetConditionType and GetUserRestrictions, and licenses whose kind maps to
 * unknown are left out of the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common.Logging;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.Licensing;
using SYRATO.Licensing.DataContracts;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.DataAccess_.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Newtonsoft.Json;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.Webdialog;
using Dapper;
using System.Data.SqlClient;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

internal class GetLicensesFromLicenseManagerQueryHandler : IQueryHandler<GetLicensesFromLicenseManagerQuery, List<LicenseInfoWithUserRestrictionDto>>
{
    private readonly ILog _log = LogManager.GetLogger<GetLicensesFromLicenseManagerQueryHandler>();
    private readonly IConnectionInfoService _connectionInfoService;
    private readonly IDbLicenseFunctionsProxy _dbLicenseFunctionsProxy;
    /// <summary>
    /// Filled once per handler instance, so a change to the configuration is not seen until a new
    /// handler is constructed.
    /// </summary>
    private readonly IEnumerable<LicenseModule> _syratoLicenses;

    public GetLicensesFromLicenseManagerQueryHandler(IConnectionInfoService connectionInfoService, IDbLicenseFunctionsProxy dbLicenseFunctionsProxy,
        IPCSv2Client pcsV2)
    {
        _connectionInfoService = connectionInfoService;
        _dbLicenseFunctionsProxy = dbLicenseFunctionsProxy;

        var licenses = pcsV2.GetCommonConfiguration("Licenses").Config;
        _syratoLicenses = JsonConvert.DeserializeObject<IEnumerable<LicenseModule>>(licenses);
    }

    public List<LicenseInfoWithUserRestrictionDto> Handle(GetLicensesFromLicenseManagerQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);
        var licensesList = _dbLicenseFunctionsProxy.GetActiveLicenses(DateTime.MinValue, connectionString);

        var result = new List<LicenseInfoWithUserRestrictionDto>();

        foreach (var license in licensesList)
        {
            // An unknown kind is only traced and skipped, but a license type outside the switch
            // throws ArgumentOutOfRangeException, which is not caught here and aborts the whole
            // call.
            var kindOfLicense = GetKindOfLicense(license.LicenseType);
            if (kindOfLicense == KindOfLicense.unknown)
            {
                _log.Trace(m => m("Unbekannter Lizenztyp gefunden. LizenzId: {0}, Lizenztyp: {1}", license.LicenseId, license.LicenseType));
                continue;
            }

            // Id and LicensePackageId are fresh guids on every call, so the same license gets
            // different IDs each time Handle runs. ValidUntil counts days from 1 January 2000, so
            // 100 gives 10 April 2000, while 0 becomes today plus ten years.
            result.Add(new LicenseInfoWithUserRestrictionDto
            {
                LicenseInfo = new ConcurrentProductLicenseInfo
                {
                    Id = Guid.NewGuid(),
                    KindOfLicense = kindOfLicense,
                    LicenseCount = license.Count,
                    ProductId = license.LicenseId,
                    LicensePackageId = Guid.NewGuid(),
                    ProductName = GetLicenseTextFromId(license.LicenseId),
                    TimeRangeEnd = license.ValidUntil == 0 ? DateTime.Today.AddYears(10) : new DateTime(2000, 1, 1).AddDays(license.ValidUntil),
                    TimeRangeStart = license.ValidStart,
                    ConditionType = GetConditionType(license.LicenseId),
                    LicenseNote = license.Note
                },
                UsersRestriction = GetUserRestrictions(license.UserRestrictions)
            });
        }

        return result;
    }

    /// <summary>
    /// Uses the name of the configured module with this ID and falls back to "Lizenz" plus the ID,
    /// so 42 gives "Lizenz42" when no module matches or the matched name is blank.
    /// </summary>
    private string GetLicenseTextFromId(int licenseId)
    {
        var licenseText = _syratoLicenses.FirstOrDefault(x => x.Id == licenseId)?.Name;

        if (string.IsNullOrWhiteSpace(licenseText))
            licenseText = $"Lizenz{licenseId}";

        return licenseText;
    }

    /// <summary>
    /// The eight listed IDs are counted in product days; every other ID falls through to
    /// ProductStates.
    /// </summary>
    private ConditionTypeForLicense GetConditionType(int licenseId)
    {
        if (licenseId == 156000 ||
            licenseId == 156001 ||
            licenseId == 156002 ||
            licenseId == 156015 ||
            licenseId == 156030 ||
            licenseId == 156050 ||
            licenseId == 156051 ||
            licenseId == 178000)
        {
            // day
            return ConditionTypeForLicense.ProductDays;
        }
        else
        {
            // states :-)
            return ConditionTypeForLicense.ProductStates;
        }
    }

    /// <summary>
    /// Maps DefLicenseType to KindOfLicense; Volumen, RecreateVerifyKey and the two KillAll values
    /// become unknown so Handle drops them, and any enum value not listed throws.
    /// </summary>
    private KindOfLicense GetKindOfLicense(DefLicenseType licenseType)
    {
        switch (licenseType)
        {
            case DefLicenseType.Vollversion:
                return KindOfLicense.productLicense;
            case DefLicenseType.Demoversion:
                return KindOfLicense.demo;
            case DefLicenseType.Datum:
                return KindOfLicense.tempLicense;
            case DefLicenseType.Volumen: //(Unknown -> außerhalb des Vertrages)
                return KindOfLicense.unknown;
            case DefLicenseType.StartUp:
                return KindOfLicense.full;
            case DefLicenseType.StartUpShort:
                return KindOfLicense.test;
            case DefLicenseType.RecreateVerifyKey:
            case DefLicenseType.KillAllLicences:
            case DefLicenseType.KillAllNonStartupLicences:
                return KindOfLicense.unknown;
            default:
                throw new ArgumentOutOfRangeException(nameof(licenseType), licenseType, null);
        }
    }

    /// <summary>
    /// A null input stays null rather than becoming an empty list; otherwise each entry's UserName
    /// becomes the restriction's Condition and its Restricted flag is copied.
    /// </summary>
    private List<LicenseRestriction> GetUserRestrictions(List<UserRestriction> userRestrictions)
    {
        if (userRestrictions == null)
        {
            return null;
        }

        return userRestrictions.Select(x => new LicenseRestriction { Condition = x.UserName, Restricted = x.Restricted }).ToList();
    }
}
