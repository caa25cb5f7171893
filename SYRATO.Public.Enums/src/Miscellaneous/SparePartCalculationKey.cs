/*
 * Spare-part calculation key: Undefined is the zero default, and One is -1, the same value as
 * ProductClass.Type.Part.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Miscellaneous
{
    public enum SparePartCalculationKey
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [Description("Nicht definiert")] Undefined = 0,

        /// <summary>
        /// Ersatzteile
        /// </summary>
        [Description("Ersaztteile")] One = -1
    }
}
