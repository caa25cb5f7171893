/*
 * Marks whether an appointment relationship came from calendar planning or capacity planning; zero
 * means unspecified.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum AppointmentRelationshipSource
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Kalender-Planung")]
        Calendar = 1,

        [Description("Kapazitäts-Planung")]
        Capacity = 2
    }
}
