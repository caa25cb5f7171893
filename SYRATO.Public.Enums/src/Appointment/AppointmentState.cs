/*
 * Appointment lifecycle states (open, completed and deleted) with fixed negative values; zero
 * means unspecified.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum AppointmentState
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Offen")]
        Open = -111,

        [Description("Erledigt")]
        Completed = -112,

        [Description("Gelöscht")]
        Deleted = -1067
    }
}
