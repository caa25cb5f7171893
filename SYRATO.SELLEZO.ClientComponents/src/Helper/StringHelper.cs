using System;
using System.Text.RegularExpressions;

namespace SYRATO.SELLEZO.ClientComponents_.Helper;

public static class StringHelper
{
    /// <summary>
    /// Returns the GUID in braces within the text, e.g. the product code in
    /// "MsiExec.exe /X{…}"; Guid.Empty when there is none.
    /// </summary>
    public static Guid GetGuidAsString(string text)
    {
        var match = Regex.Match(text ?? string.Empty, "{[0-9A-Fa-f-]{36}}");
        return match.Success ? Guid.Parse(match.Value) : Guid.Empty;
    }
}
