using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Planning
{
    /// <summary>
    /// This enum is exposed to COM under a fixed GUID and fixed DispIds. Zero is Undefined and is
    /// the default of an unset field.
    /// </summary>
    [Guid("FBE6FBA9-4D35-4272-BCF4-85AC50C1F548")]
    [ComVisible(true)]
    public enum KindOfAppointment
    {
        /// <summary>
        /// Nicht definiert
        /// </summary>
        [Description("Nicht definiert")] [DispId(1)] Undefined = 0,

        /// <summary>
        /// Verbindlicher Termin, ändern nur bei triftigen Gründen und zu völlig determinierten Terminen
        /// </summary>
        [Description("Verbindlich")] [DispId(2)] Binding = 1,

        /// <summary>
        /// Alle weiteren Termine, Termin ist zwar geplant, aber nicht im Stein gehauen
        /// </summary>
        [Description("Unverbindlich")] [DispId(3)] NotBinding = 2
    }
}
