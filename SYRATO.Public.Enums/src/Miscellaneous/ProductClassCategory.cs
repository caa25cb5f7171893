/*
 * Categories for priced items such as parts, labour, paint, costs and vehicle trade, exposed to
 * COM, each with a German display text in its Description attribute. Negative values mark
 * rebooking, auxiliary-service, invoice-splitting and reminder-charge entries. Zero is Undefined,
 * and the values 1 to 22 hold the remaining categories.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Miscellaneous
{
    /// <summary>
    /// The fixed Guid gives COM clients a stable type identity, and ComVisible(true) exposes the
    /// enum to COM even where the assembly default hides types.
    /// </summary>
    [Guid("96379ebf-66d9-4cf5-8510-3f4de0e0abc5")]
    [ComVisible(true)]
    public enum ProductClassCategory
    {
        /// <summary>
        /// DispId numbers are set by hand from 1 to 39 in declaration order and have no link to the
        /// numeric values; RebookingParts has DispId 1 but value -456.
        /// </summary>
        [Description("Umbuchung Ersatzteile")] [DispId(1)]
        RebookingParts = -456,

        [Description("Umbuchung Lohn AW Fix")] [DispId(2)]
        RebookingWorkFlat = -455,

        [Description("NonPaint")] [DispId(3)]
        NonPaint = -454,

        [Description("Lackierung Rest")] [DispId(4)]
        PaintRest = -453,

        [Description("Lackierung Basislack")] [DispId(5)]
        PaintBaseCoat = -452,

        [Description("Umbuchung Lack-Material")] [DispId(6)]
        RebookingLacquerMaterial = -451,

        [Description("Umbuchung Lack-Lohn")] [DispId(7)]
        RebookingLacquerWage = -450,

        /// <summary>
        /// The values skip from -450 to -404, leaving a gap between the rebooking group (-456 to
        /// -450) and the auxiliary-service group (-404 to -400).
        /// </summary>
        [Description("Zusatzleistung Ersatzwagen")] [DispId(8)]
        AuxiliaryServiceReplacementVehicle = -404,

        [Description("Zusatzleistung Abschleppen")] [DispId(9)]
        AuxiliaryServiceToHaulOff = -403,

        [Description("Zusatzleistung Fahrzeugreinigung")] [DispId(10)]
        AuxiliaryServiceVehicleCleaning = -402,

        [Description("Zusatzleistung Bringservice")] [DispId(11)]
        AuxiliaryServiceDeliveryService = -401,

        [Description("Zusatzleistung Holservice")] [DispId(12)]
        AuxiliaryServicePickupService = -400,

        /// <summary>
        /// The invoice-splitting entries are -200, -72 and -70; -200 is also the value of
        /// ProductClass.Type.InvoiceSplittingTaxTransfer.
        /// </summary>
        [Description("Rechnungssplitting-Steuerumbuchung")] [DispId(13)]
        InvoiceSplittingTaxRebooking = -200,

        [Description("Rechnungssplitting-Selbstbehalt")] [DispId(14)]
        InvoiceSplittingRetention = -72,

        [Description("Rechnungssplitting Neu für Alt")] [DispId(15)]
        InvoiceSplittingNewforOldPart = -70,

        [Description("Mahngebühren")] [DispId(16)]
        ReminderCharges = -9,

        /// <summary>
        /// Undefined is zero, so default(ProductClassCategory) and any unset field land here;
        /// ToString returns the member name, while the German text must be read from
        /// DescriptionAttribute by reflection.
        /// </summary>
        [Description("Nicht definiert")] [DispId(17)]
        Undefined = 0,

        [Description("Ersatzteil")] [DispId(18)]
        SparePart = 1,

        [Description("Ersatzteil mit Zusatzsteuer")] [DispId(19)]
        SparePartWithAdditionalTax = 2,

        [Description("Ersatzteil Reifen")] [DispId(20)]
        SparePartTire = 3,

        [Description("Ersatzteil Öl")] [DispId(21)]
        SparePartOil = 4,

        [Description("Arbeitswert Karosserie")] [DispId(22)]
        LabourBodywork = 5,

        [Description("Arbeitswert Mechanik")] [DispId(23)]
        LabourMechanics = 6,

        [Description("Arbeitswert Industrie")] [DispId(24)]
        LabourIndustry = 7,

        [Description("Arbeitswert Glas")] [DispId(25)]
        LabourGlas = 8,

        [Description("Lackiermaterial")] [DispId(26)]
        LacquerMaterial = 9,

        [Description("Lackiermaterial Industrie")] [DispId(27)]
        LacquerMaterialIndustry = 10,

        [Description("Arbeitswert Lackierung")] [DispId(28)]
        LacquerTime = 11,

        [Description("Arbeitswert Lackierung Industrie")] [DispId(29)]
        LacquerTimeIndustry = 12,

        [Description("Nebenkosten")] [DispId(30)]
        AdditionalCosts = 13,

        [Description("Sonstige Kosten")] [DispId(31)]
        OtherCosts = 14,

        /// <summary>
        /// VehiclePurchase and VehicleSale sit at 15 and 16, and the later flat-rate labour and
        /// extra spare-part categories continue at 17 to 22.
        /// </summary>
        [Description("Fahrzeugankauf")] [DispId(32)]
        VehiclePurchase = 15,

        [Description("Fahrzeugverkauf")] [DispId(33)]
        VehicleSale = 16,

        [Description("Arbeitswert Lackierung Pauschal")] [DispId(34)]
        LacquerTimeFlat = 17,

        [Description("Arbeitswert Karosserie Pauschal")] [DispId(35)]
        LabourBodyworkFlat = 18,

        [Description("Arbeitswert Mechanik Pauschal")] [DispId(36)]
        LabourMechanicsFlat = 19,

        [Description("Ersatzteil Mechanik")] [DispId(37)]
        SparePartMechanics = 20,

        [Description("Ersatzteil Industrie")] [DispId(38)]
        SparePartIndustry = 21,

        [Description("Ersatzteil Glas")] [DispId(39)]
        SparePartGlas = 22
    }
}
