/*
 * Records what caused a contact: a vehicle appointment (-1) or a birthday reminder (-2); 0 means
 * unspecified.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Contact
{
    public enum ContactTrigger
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Fahrzeug-Termin")]
        VehicleAppointment = -1,

        [Description("Geburtstag Erinnerung")]
        BirthdayReminder = -2,
    }
}
