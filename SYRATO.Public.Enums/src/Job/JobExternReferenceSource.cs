/*
 * External systems a job reference can come from. None is 0 and value 1 is unused, so casting 1
 * yields an undefined member.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobExternReferenceSource
    {
        [Description("Keine")]
        None = 0,

        [Description("Quick Check")]
        QuickCheck = 2,

        [Description("Aida Light")]
        AidaLight = 3,

        [Description("AudaNet")]
        AudaNet = 4,

        [Description("Schaden Plus")]
        SchadenPlus = 5,

        [Description("Glaserstory")]
        Glaserstory = 6,

        [Description("AudaNet2")]
        AudaNet2 = 7
    }
}
