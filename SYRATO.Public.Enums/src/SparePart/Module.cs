/*
 * Spare-part module kinds at -124 to -127 with German labels; Unknown is zero, the default for an
 * unset value.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.SparePart
{
    public enum Module
    {
        [Description("Unbekannt")] Unknown = 0,

        [Description("Ersatzteil")] Part = -124,

        [Description("Paketpreis")] Packageprice = -125,

        [Description("Paket ist kostenlos")] PackageFree = -126,

        [Description("Paket plus Teil")] PackagePlusPart = -127
    }
}
