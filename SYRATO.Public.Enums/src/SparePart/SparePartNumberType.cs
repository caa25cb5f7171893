/*
 * Kinds of spare-part number exposed to COM, each mapped to a negative value between -708 and -716
 * with a German display name.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.SparePart
{

    [Guid("27656849-2842-47ab-a365-f5db871be453")]
    [ComVisible(true)]
    public enum SparePartNumberType
    {
        /// <summary>
        /// DispIds follow declaration order from 1 to 10, while the values are listed out of
        /// numeric order; ManufacturNo (-714) comes before DeliveryNo (-711).
        /// </summary>
        [Description("Undefiniert")] [DispId(1)]
        Undefined = 0,

        [Description("Birner Nummer")] [DispId(2)]
        BirnerNo = -716,

        [Description("Carat Nummer")] [DispId(3)]
        CaratNo = -713,

        [Description("EAN Nummer")] [DispId(4)]
        EanNo = -709,

        [Description("Hersteller Nummer")] [DispId(5)]
        ManufacturNo = -714,

        [Description("Hersteller2 Nummer")] [DispId(6)]
        Manufactur2No = -715,

        [Description("Lieferanten Nummer")] [DispId(7)]
        DeliveryNo = -711,

        [Description("OE Nummer")] [DispId(8)]
        OeNo = -710,

        [Description("Sonstige Nummer")] [DispId(9)]
        MiscellaneousNo = -712,

        [Description("Unbekannte Nummer")] [DispId(10)]
        UnkownNo = -708
    }
}
