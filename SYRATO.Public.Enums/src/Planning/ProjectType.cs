using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Planning
{
    /// <summary>
    /// This enum is exposed to COM. Undefined is -1, so the default value 0 reads as Default, the
    /// standard planning, and not as undefined. Value 2 is not assigned.
    /// </summary>
    [Guid("22F80480-D628-4FF6-B594-F079DDF26540")]
    [ComVisible(true)]
    public enum ProjectType
    {
        /// <summary>
        /// Undefiniert
        /// </summary>
        [Description("Nicht definiert")] [DispId(1)] Undefined = -1,

        /// <summary>
        /// Standard
        /// </summary>
        [Description("Standard")] [DispId(2)] Default = 0,

        /// <summary>
        /// Detailplanung
        /// </summary>
        [Description("Detailplanung")] [DispId(3)] Detail = 1,

        /// <summary>
        /// Gruppenplanung
        /// </summary>
        [Description("Gruppenplanung")] [DispId(4)] Group = 3,

        /// <summary>
        /// Miniprojekt
        /// </summary>
        [Description("Miniprojekt")] [DispId(5)] Mini = 4,

        /// <summary>
        /// Probefahrt
        /// </summary>
        [Description("Probefahrt")] [DispId(6)] TestDrive = 5,

        /// <summary>
        /// Fahrauftrag
        /// </summary>
        [Description("Fahrauftrag")] [DispId(7)] DriveJob = 6
    }
}
