/*
 * Vehicle purchase calculation key: Undefined is the zero default, and One is -80, matching
 * ProductClass.Type.Purchase.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Miscellaneous
{
    public enum VehiclePurchaseCalculationKey
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [Description("Nicht definiert")] Undefined = 0,

        /// <summary>
        /// Ankauf
        /// </summary>
        [Description("Fahrzeugankauf")] One = -80
    }
}
