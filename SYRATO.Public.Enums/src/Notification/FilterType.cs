using System.ComponentModel;

namespace SYRATO.Public.Enums.Notification
{
    /// <summary>
    /// The values are implicit, starting at 0 for Undefined. AccountClass is 3 here, but it is 1 in
    /// Reminder.FilterType, so values must not be copied from one of these enums to the other.
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [Description("Keine Angabe")] Undefined,

        /// <summary>
        /// Auslösende ApplicationId
        /// </summary>
        [Description("Auslösende Applikations Id")]
        TriggerApplicationId,

        /// <summary>
        /// Fahrzeugstatus
        /// </summary>
        [Description("Fahrzeugstatus")] VehicleState,

        /// <summary>
        /// Contenklasse
        /// </summary>
        [Description("Kontenklasse")] AccountClass
    }
}
