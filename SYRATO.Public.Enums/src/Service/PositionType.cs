using System.ComponentModel;

namespace SYRATO.Public.Enums.Service
{
    /// <summary>
    /// Value 1 is not assigned. Both 2 and 3 confirm a price without charging it, and 3
    /// additionally marks the position as a planned value.
    /// </summary>
    public enum PositionType
    {
        /// <summary>
        /// Standard
        /// </summary>
        [Description("Standard")] Default = 0,

        /// <summary>
        /// Mit Preisbestätigung ohne Berechnung
        /// </summary>
        [Description("OhneBerechnung")] WithoutCalculation = 2,

        /// <summary>
        /// Planwert, Mit Preisbestätigung ohne Berechnung
        /// </summary>
        [Description("Planwert")] PlannedValue = 3
    }
}
