/*
 * Product class types with fixed negative values and short German Description labels. No member is
 * zero, so default(Type) names no member and Enum.IsDefined returns false for it.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.ProductClass
{
    public enum Type
    {
        [Description("Ersatzteil")] Part = -1,

        [Description("sonstige Kosten")] OtherCosts = -5,
        [Description("Nebenkosten")] ExtraCosts = -6,

        /// <summary>
        /// Labor1 to Labor3 use -21 to -23, while Labor4 to Labor15 jump to -204 to -215, so one
        /// formula cannot derive the index from the value.
        /// </summary>
        [Description("AW1")] Labor1 = -21,
        [Description("AW2")] Labor2 = -22,
        [Description("AW3")] Labor3 = -23,
        [Description("AW4")] Labor4 = -204,
        [Description("AW5")] Labor5 = -205,
        [Description("AW6")] Labor6 = -206,
        [Description("AW7")] Labor7 = -207,
        [Description("AW8")] Labor8 = -208,
        [Description("AW9")] Labor9 = -209,
        [Description("AW10")] Labor10 = -210,
        [Description("AW11")] Labor11 = -211,
        [Description("AW12")] Labor12 = -212,
        [Description("AW13")] Labor13 = -213,
        [Description("AW14")] Labor14 = -214,
        [Description("AW15")] Labor15 = -215,
        [Description("AWFix")] LaborFix = -24,

        [Description("Lackiermaterial1")] PaintingMaterial1 = -31,
        [Description("Lackiermaterial2")] PaintingMaterial2 = -32,
        [Description("Lackiermaterial3")] PaintingMaterial3 = -33,

        [Description("LackierzeitFix")] PaintingTimeFix = -44,
        /// <summary>
        /// PaintingTime1 is -4, but PaintingTime2 to PaintingTime5 are -402 to -405.
        /// </summary>
        [Description("Lackierzeit1")] PaintingTime1 = -4,
        [Description("Lackierzeit2")] PaintingTime2 = -402,
        [Description("Lackierzeit3")] PaintingTime3 = -403,
        [Description("Lackierzeit4")] PaintingTime4 = -404,
        [Description("Lackierzeit5")] PaintingTime5 = -405,

        /// <summary>
        /// Purchase, Sale and DifferentialTaxation (-80, -81, -82) share their values with
        /// VehiclePurchaseCalculationKey.One and VehicleSaleCalculationKey.One and Two.
        /// </summary>
        [Description("Ankauf")] Purchase = -80,
        [Description("Verkauf")] Sale = -81,
        [Description("Differenzbesteuert")] DifferentialTaxation = -82,

        [Description("Rechnungssplitting")] InvoiceSplitting = -100,

        [Description("Rechnungssplitting_Steuerumbuchung")] InvoiceSplittingTaxTransfer = -200
    }
}
