using System.ComponentModel;

namespace SYRATO.Public.Enums.Miscellaneous
{
    /// <summary>
    /// One (-81) and Two (-82) correspond to Sale and DifferentialTaxation in ProductClass.Type.
    /// They separate a sale taxed under the regular rules from a sale taxed on the margin.
    /// </summary>
    public enum VehicleSaleCalculationKey
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [Description("Nicht definiert")] Undefined = 0,

        /// <summary>
        /// Verkauf
        /// </summary>
        [Description("Fahrzeugverkauf regelbesteuert")] One = -81,

        /// <summary>
        /// Verkauf mit Differenzbesteuerung
        /// </summary>
        [Description("Fahrzeugverkauf differenzbesteuert")] Two = -82
    }
}
