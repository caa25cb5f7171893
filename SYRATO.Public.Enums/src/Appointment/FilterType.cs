/*
 * Filter criteria by account class, client, insurance or damage broker, numbered 1 to 4, with 0 as
 * undefined.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum FilterType
    {
        [Description("Keine Angabe")]
        Undefined = 0,

        [Description("Kontoklasse")]
        Accountclass = 1,

        [Description("Kunde")]
        Client = 2,

        [Description("Versicherung")]
        Insurance = 3,

        [Description("Schadenvermittler")]
        DamageBroker = 4
    }
}
