using System.ComponentModel;

namespace SYRATO.Public.Enums.Vehicle
{
    /// <summary>
    /// Hours is for equipment where the counter runs in operating hours and not in distance. Zero
    /// means no unit was given.
    /// </summary>
    public enum SpeedometerUnit
    {
        /// <summary>
        /// Not specified unit.
        /// </summary>
        [Description("Keine Angabe")] NotSpecified = 0,

        /// <summary>
        /// Kilometer unit.
        /// </summary>
        [Description("km")] Kilometer = 1,

        /// <summary>
        /// Miles unit.
        /// </summary>
        [Description("Meilen")] Miles = 2,

        /// <summary>
        /// Hrs
        /// </summary>
        [Description("Std.")] Hours = 3
    }
}
