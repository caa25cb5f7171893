using System.ComponentModel;

namespace SYRATO.Public.Enums.Order
{
    /// <summary>
    /// Unknown is -1, which keeps it apart from the default value 0, NotOrdered. Values 7 to 9 are
    /// unused. The value 10 means the order as a whole has been delivered while this part is
    /// missing or only partly delivered.
    /// </summary>
    public enum PartProcurementState
    {
        /// <summary>
        /// Status ist unbekannt
        /// </summary>
        [Description("Unbekannt")] Unknown = -1,

        /// <summary>
        /// Nicht bestellt
        /// </summary>
        [Description("Nicht bestellt")] NotOrdered = 0,

        /// <summary>
        /// Im Bestellkorb
        /// </summary>
        [Description("Im Bestellkorb")] InOrderBasket = 1,

        /// <summary>
        /// Bestellt
        /// </summary>
        [Description("bestellt")] Ordered = 2,

        /// <summary>
        /// Teilmenge geliefert
        /// </summary>
        [Description("Teilmenge geliefert")] PartialShipment = 3,

        /// <summary>
        /// Komplett geliefert
        /// </summary>
        [Description("Vollständig geliefert")] CompletelyDelivered = 4,

        /// <summary>
        /// Rücksendung
        /// </summary>
        [Description("Rücksendung")] ReturnShipment = 5,

        /// <summary>
        /// Bestellpositionsersetztzung
        /// </summary>
        [Description("Bestellpositions ersetzt")] OrderPositionReplaced = 6,
        /// <summary>
        /// 10 - Bestellung vollst. geliefert, Teil nicht oder unvollst. geliefert
        /// </summary>
        [Description("Bestellung vollst. geliefert, Teil nicht oder unvollst. geliefert")] OrderCompletelyNotAllDelivered = 10
    }
}
