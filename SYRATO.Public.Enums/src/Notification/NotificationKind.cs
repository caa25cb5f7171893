using System.ComponentModel;

namespace SYRATO.Public.Enums.Notification
{
    /// <summary>
    /// The values are implicit and count up from 0. The first seven match ReminderType, so new
    /// kinds should only be added at the end.
    /// </summary>
    public enum NotificationKind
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
        /// Fahrer des Abholservice
        /// </summary>
        [Description("Abholservice Fahrer")] PickupServiceDriver,

        /// <summary>
        /// Fahrer des Bringservice
        /// </summary>
        [Description("Bringservice Fahrer")] DeliveryServiceDriver,

        /// <summary>
        /// Objektbenachrichtigung
        /// </summary>
        [Description("Objekt")] Object,

        /// <summary>
        /// Ersatzwagenbuchung
        /// </summary>
        [Description("Ersatzwagenbuchung")] RentalCarBooking,

        /// <summary>
        /// Ersatzwagenbuchung fehlgeschlagen
        /// </summary>
        [Description("Ersatzwagenbuchung fehlgeschlagen")] RentalCarBookingFailed,

        /// <summary>
        /// Ersatzwagen Umbuchung fehlgeschlagen
        /// </summary>
        [Description("Ersatzwagen Umbuchung fehlgeschlagen")] RentalCarBookingAdjustmentFailed,
        /// <summary>
        /// Fahrzeug fertig zur Abholung
        /// </summary>
        [Description("Fahrzeug fertig zur Abholung")] VehicleReadyForPickUp,

        /// <summary>
        /// Teile vollständig geliefert
        /// </summary>
        [Description("Teile vollständig geliefert")] OrderDelivered
    }
}
