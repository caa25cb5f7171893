using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Planning
{
    /// <summary>
    /// This enum is exposed to COM. Its values leave gaps, 1 to 100 and 151 to 199, so the numbers
    /// are ordered roughly along the progress of a workshop project. None has an empty Description,
    /// so it shows up as a blank label.
    /// </summary>
    [Guid("3263C757-F5ED-4A71-82F1-A80B4F0C2047")]
    [ComVisible(true)]
    public enum ProjectState
    {
        /// <summary>
        /// Kein Status gesetzt
        /// </summary>
        [Description("")] [DispId(1)] None = 0,

        /// <summary>
        /// Termin eingehalten aber Kunde erschien nicht
        /// </summary>
        [Description("Kunde nicht erschienen")] [DispId(2)] CustomerIgnoredAppointment = 1,

        /// <summary>
        /// Termin Bringservice: Fahrzeug angeliefert
        /// </summary>
        [Description("Angeliefert")] [DispId(3)] Delivered = 100,

        /// <summary>
        /// Fahrzeug zerlegt (mehrmals wiederholbar)
        /// </summary>
        [Description("Zerlegt")] [DispId(4)] Decomposed = 146,

        /// <summary>
        /// Fahrzeug kalkuliert (mehrmals wiederholbar)
        /// </summary>
        [Description("Kalkuliert")] [DispId(5)] Calculated = 147,

        /// <summary>
        /// KV an Versicherung übermittelt
        /// </summary>
        [Description("KV übermittelt")] [DispId(6)] CostEstimateTransmitted = 148,

        /// <summary>
        /// Reparaturfreigabe erhalten
        /// </summary>
        [Description("Rep. Freigabe erhalten")] [DispId(7)] RepairPermissionReceived = 149,

        /// <summary>
        /// Arbeit an Fahrzeug begonnen
        /// </summary>
        [Description("In Bearbeitung")] [DispId(8)] InProcess = 150,

        /// <summary>
        /// Arbeit an Fahrzeug unterbrochen
        /// </summary>
        [Description("Arbeit unterbrochen")] [DispId(9)] ProcessingInterrupted = 151,

        /// <summary>
        /// Arbeit an Fahrzeug beendet, Fahrzeug wartet auf Abholung
        /// </summary>
        [Description("Fertig zur Abholung")] [DispId(10)] ReadyForPickup = 199,

        /// <summary>
        /// Fahrzeug wurde vom Kunden abgeholt
        /// </summary>
        [Description("Abgeholt")] [DispId(11)] PickedUp = 200
    }
}
