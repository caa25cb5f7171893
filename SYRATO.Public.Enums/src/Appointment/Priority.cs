/*
 * Priority levels whose fixed values fall as priority rises: Low is -705 and High is -707, so a
 * plain numeric comparison ranks Low above High.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum Priority
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Niedrig")]
        Low = -705,

        [Description("Normal")]
        Normal = -706,

        [Description("Hoch")]
        High = -707
    }
}
