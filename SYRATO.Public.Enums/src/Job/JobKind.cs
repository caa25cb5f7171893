/*
 * Job kinds exposed to COM under a fixed GUID: miscellaneous, body and paint, mechanics, industry
 * and glass. Each member's DispId equals its value, 0 to 4.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
    [ComVisible(true)]
    [Guid("2CA7F81D-4594-4B59-A02D-6680A530FFAF")]
    public enum JobKind
    {
        [DispId(0)]
        [Description("Sonstiges")]
        Miscellaneous = 0,

        [DispId(1)]
        [Description("K+L Auftrag")]
        BodyAndPaint = 1,

        [DispId(2)]
        [Description("Mechanik Auftrag")]
        Mechanics = 2,

        [DispId(3)]
        [Description("Industrie Auftrag")]
        Industry = 3,

        [DispId(4)]
        [Description("Glas Auftrag")]
        Glass = 4
    }
}
