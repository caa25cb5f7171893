/*
 * Shortens the text fields of software entries to a maximum length by building new entries, so the
 * given entries are left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.SharedComponents_;

public static class StringTurncator
{
    /// <summary>
    /// Only Name, Publisher and Version are cut; InstallationDate and InstallLocation are copied as
    /// they stand, and ToList runs the projection at once.
    /// </summary>
    public static List<SoftwareDtoWithInstallPath> TurncateSoftwareEntries(this IEnumerable<SoftwareDtoWithInstallPath> softwareDtos, int maxStringLength)
    {
        return softwareDtos.Select(x => new SoftwareDtoWithInstallPath
            {
                Name = TurncateString(x.Name, maxStringLength),
                Publisher = TurncateString(x.Publisher, maxStringLength),
                Version = TurncateString(x.Version, maxStringLength),
                InstallationDate = x.InstallationDate,
                InstallLocation = x.InstallLocation,
            })
            .ToList();
    }

    public static string? TurncateString(string sourceString, int maxStringLength)
    {
        // Null, empty and whitespace-only strings are returned unchanged.
        if (string.IsNullOrWhiteSpace(sourceString))
        {
            return sourceString;
        }

        // A string of exactly maxStringLength characters, such as "Frame" with 5, is kept whole.
        if (sourceString.Length <= maxStringLength)
        {
            return sourceString;
        }

        // Keeps the first maxStringLength characters; for example "Framework" with 5 gives
        // "Frame". A negative length throws.
        return sourceString.Substring(0, maxStringLength);
    }
}
