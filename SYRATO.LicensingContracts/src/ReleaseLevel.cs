/*
 * Release stages numbered 0 to 6, with German display texts in DescriptionAttribute. NotSpecified
 * = 0 is the default, and GetCustomerReleaseLevel on IOnlineLicenseServiceSyrato returns this
 * type.
 */
using System.ComponentModel;

namespace SYRATO.LicensingContracts_
{
    public enum ReleaseLevel
    {
        [Description("nicht spezifiziert")]
        NotSpecified = 0,

        [Description("Zurückgewiesen")]
        Rejected = 1,

        [Description("Entwicklung")]
        Development = 2,

        [Description("Test")]
        Testing = 3,

        [Description("Pilotkunden")]
        GuineaPigs = 4,

        [Description("Kunden")]
        Customer = 5,

        [Description("Stabil")]
        Stable = 6,
    }
}
