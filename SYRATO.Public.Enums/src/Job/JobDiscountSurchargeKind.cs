/*
 * The single kind, small-part surcharge, is implicitly 0 and therefore the default value.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobDiscountSurchargeKind
    {
        [Description("Kleinteilzuschlag")]
        SmallPartSurcharge
    }
}
