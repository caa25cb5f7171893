/*
 * Chooses how an appointment's employee is picked: the job's responsible employee, a default
 * employee, or an available one. Undefined, the zero default, has no display text.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum EmployeeDetermination
    {
        Undefined = 0,

        [Description("Verantwortliche(r) aus Auftrag")]
        ResponsibleEmployee = 1,

        [Description("Standard Mitarbeiter")]
        DefaultEmployee = 2,

        [Description("Freier Mitarbeiter")]
        AvailableEmployee = 3
    }
}
