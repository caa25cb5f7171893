/*
 * Who pays for an additional service. The values are implicit, so Insurance is 0 and is the
 * default.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobAdditionalServiceSponsor
    {
        [Description("Versicherung")]
        Insurance,

        [Description("Werkstatt")]
        Bodyshop,

        [Description("Kunde")]
        Client
    }
}
