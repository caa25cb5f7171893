/*
 * Links an appointment to a purpose: a viewing, vehicle arrival or delivery, direct acceptance, or
 * driver pickup or delivery. Members are numbered 0 to 7 and carry German display texts.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum AppointmentRelationship
    {
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("Besichtigung")]
        ViewingAppointment = 1,

        [Description("Fahrzeug Eingang")]
        VehicleArrival = 2,

        [Description("Fahrzeug Ausgang")]
        VehicleDelivery = 3,

        [Description("Direktannahme")]
        DirectAcceptance = 4,

        [Description("Abholservice Fahrer")]
        PickupServiceDriver = 5,

        [Description("Bringservice Fahrer")]
        DeliveryServiceDriver = 6,

        /// <summary>
        /// The display text for this member is a workshop appointment.
        /// </summary>
        [Description("Werkstatt Termin")]
        BodyShop = 7,
    }
}
