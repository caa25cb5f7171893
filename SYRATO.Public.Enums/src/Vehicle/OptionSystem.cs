using System.ComponentModel;

namespace SYRATO.Public.Enums.Vehicle
{
    /// <summary>
    /// Zero has an empty Description. The option sources use the negative codes -94 to -97.
    /// </summary>
    public enum OptionSystem
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [Description("")] Undefined = 0,

        /// <summary>
        /// FreeCustomer
        /// </summary>
        [Description("Freie Kundeneingabe")] FreeCustomer = -94,

        /// <summary>
        /// Eurotax
        /// </summary>
        [Description("Eurotax")] Eurotax = -95,

        /// <summary>
        /// Audatex
        /// </summary>
        [Description("Audatex")] Audatex = -96,

        /// <summary>
        /// DAT
        /// </summary>
        [Description("DAT")] Dat = -97
    }
}
