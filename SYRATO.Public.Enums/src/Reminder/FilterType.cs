/*
 * AccountClass is implicitly 1 here but 3 in the notification FilterType, so casting between the
 * two enums mismatches.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Reminder
{
    public enum FilterType
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [Description("Keine Angabe")] Undefined,

        /// <summary>
        /// Contenklasse
        /// </summary>
        [Description("Kontenklasse")] AccountClass
    }
}
