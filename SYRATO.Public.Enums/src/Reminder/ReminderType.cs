using System.ComponentModel;

namespace SYRATO.Public.Enums.Reminder
{
    /// <summary>
    /// The values are implicit from 0 to 6 and agree with the first seven members of
    /// NotificationKind.
    /// </summary>
    public enum ReminderType
    {
        /// <summary>
        /// Keine Angabe
        /// </summary>
        [Description("Keine Angabe")] NotSpecified,

        /// <summary>
        /// Besichtigung
        /// </summary>
        [Description("Besichtigung")] ViewingAppointment,

        /// <summary>
        /// Fahrzeug Eingang
        /// </summary>
        [Description("Fahrzeug Eingang")] VehicleArrival,

        /// <summary>
        /// Fahrzeug Ausgang
        /// </summary>
        [Description("Fahrzeug Ausgang")] VehicleDelivery,

        /// <summary>
        /// Kundendirektannahme
        /// </summary>
        [Description("Direktannahme")] DirectAcceptance,

        /// <summary>
        /// Fahrer des Abholservice Service
        /// </summary>
        [Description("Abholservice Fahrer")] PickupServiceDriver,

        /// <summary>
        /// Fahrer des Bringservice Service
        /// </summary>
        [Description("Bringservice Fahrer")] DeliveryServiceDriver
    }
}
