/*
 * Gearbox kinds exposed to COM with German labels; NotSpecified is zero, the default.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Vehicle
{
    /// <summary>
    /// AutomaticGearbox is -150 and ShiftGearbox is -149, so sorting by value does not follow
    /// declaration or DispId order.
    /// </summary>
    [Guid("E9C5CA68-62E9-4CB7-AD19-5D9A6EE91267")]
    [ComVisible(true)]
    public enum GearBox
    {
        /// <summary>
        /// Keine Angabe
        /// </summary>
        [Description("Keine Angabe")] [DispId(1)]
        NotSpecified = 0,

        /// <summary>
        /// Automatikgetriebe
        /// </summary>
        [Description("Automatikgetriebe")] [DispId(2)]
        AutomaticGearbox = -150,

        /// <summary>
        /// Schaltgetriebe
        /// </summary>
        [Description("Schaltgetriebe")] [DispId(3)]
        ShiftGearbox = -149
    }
}
