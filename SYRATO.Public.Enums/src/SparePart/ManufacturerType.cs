using System.ComponentModel;

namespace SYRATO.Public.Enums.SparePart
{
    /// <summary>
    /// Vehicle is 0, so any field left unset means vehicle-manufacturer mode.
    /// </summary>
    public enum ManufacturerType
    {
        /// <summary>
        /// Fahrzeughersteller Modus
        /// </summary>
        [Description("Fahrzeughersteller")] Vehicle = 0,

        /// <summary>
        /// Teilehersteller Modus
        /// </summary>
        [Description("Teilehersteller")] Part = 1
    }
}
