using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Vehicle
{
    /// <summary>
    /// This enum is exposed to COM. Its codes are not contiguous, and the Hybrid, Hydrogen, Ethanol
    /// and HybridDiesel codes from -999 to -1002 sit apart from the -81 to -84 block. Values -81
    /// and -82 also appear in other enums in this namespace set.
    /// </summary>
    [Guid("D1386A56-54E2-43DA-BFDA-3F274F532137")]
    [ComVisible(true)]
    public enum Fuel
    {
        /// <summary>
        /// Not specified fuel.
        /// </summary>
        [Description("Keine Angabe")] [DispId(1)]
        NotSpecified = 0,
        /// <summary>
        /// Benzine
        /// </summary>
        [Description("Benzin")] [DispId(2)]
        Benzine = -81,
        /// <summary>
        /// Diesel
        /// </summary>
        [Description("Diesel")] [DispId(3)]
        Diesel = -82,
        /// <summary>
        /// ElectricPowered
        /// </summary>
        [Description("Elektro")] [DispId(4)]
        ElectricPowered = -83,
        /// <summary>
        /// Natural Gasoline
        /// </summary>
        [Description("Erdgas")] [DispId(5)]
        NaturalGasoline = -267,
        /// <summary>
        /// Ethanol
        /// </summary>
        [Description("Ethanol")] [DispId(6)]
        Ethanol = -1001,
        /// <summary>
        /// Gas
        /// </summary>
        [Description("Gas")] [DispId(7)]
        Gas = -84,
        /// <summary>
        /// Hybrid
        /// </summary>
        [Description("Hybrid")] [DispId(8)]
        Hybrid = -999,
        /// <summary>
        /// Hybrid Diesel
        /// </summary>
        [Description("Hybrid Diesel")] [DispId(9)]
        HybridDiesel = -1002,
        /// <summary>
        /// Hydrogen
        /// </summary>
        [Description("Wasserstoff")] [DispId(10)]
        Hydrogen = -1000
    }
}
