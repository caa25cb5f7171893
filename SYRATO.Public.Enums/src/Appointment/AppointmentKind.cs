/*
 * Appointment timing options, each carrying German display text in a DescriptionAttribute; the
 * zero member is the default.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum AppointmentKind
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Ganztägig")]
        AllDay = -108,

        [Description("Mit Zeit/Dauer")]
        WithTimeAndDuration = -107,

        [Description("Ohne Zeit/Dauer")]
        WithoutTimeAndDuration = -106
    }
}
