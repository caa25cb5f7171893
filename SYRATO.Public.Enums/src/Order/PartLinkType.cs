using System.ComponentModel;

namespace SYRATO.Public.Enums.Order
{
    /// <summary>
    /// Diese Einstellung zeigt die Zugehörigkeit einer Position an
    /// - OrderBasket: Position ist im Bestellkorb vorhanden
    /// - Job: Position ist im Auftrag vorhanden
    /// </summary>
    public enum PartLinkType
    {
        /// <summary>
        /// Bestellkorb
        /// </summary>
        [Description("Bestellkorb")] OrderBasket,

        /// <summary>
        /// Auftrag
        /// </summary>
        [Description("Auftrag")] Job,
        /// <summary>
        /// Ersatzteilbereich
        /// </summary>
        [Description("Ersatzteilbereich")] SparePart,
        /// <summary>
        /// Alternativteil
        /// </summary>
        [Description("BestellungAlternative")] OrderAlternativePart,
        /// <summary>
        /// Zusätzliche Teile
        /// </summary>
        [Description("BestellungZusätzlich")] OrderAdditionally
    }
}
