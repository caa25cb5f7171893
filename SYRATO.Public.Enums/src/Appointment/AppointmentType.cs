/*
 * Separates tasks, appointments and entries made at a contact; the values are fixed negatives, and
 * zero means unspecified.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum AppointmentType
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Aufgabe")]
        Task = -110,

        [Description("Termin")]
        Appointment = -109,

        [Description("Bei Kontakt")]
        AtContact = -246
    }
}
