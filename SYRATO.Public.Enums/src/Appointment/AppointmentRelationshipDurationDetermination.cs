/*
 * Chooses whether an appointment relationship's duration is a fixed value or taken from the job;
 * zero means unspecified.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum AppointmentRelationshipDurationDetermination
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Fixer Wert")]
        Fixed = 1,

        [Description("Aus Auftrag")]
        FromJob = 2
    }
}
