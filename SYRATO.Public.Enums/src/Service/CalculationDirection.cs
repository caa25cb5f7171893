using System.ComponentModel;

namespace SYRATO.Public.Enums.Service
{
    /// <summary>
    /// Berechnungsvorschrift für Zeit- bzw. Preiseingabe
    /// </summary>
    public enum CalculationDirection
    {
        /// <summary>
        /// Von Zeit zu Preis
        /// </summary>
        [Description("VonZeitZuPreis")] FromTimeToPrice = 0,

        /// <summary>
        /// Fixer Betrag ohne Berechnung
        /// </summary>
        [Description("FixerBetrag")] FixPrice = 2
    }
}
