using System.ComponentModel;

namespace SYRATO.Public.Enums.Reminder
{
    /// <summary>
    /// The values are implicit from 0 and agree with the first three members of Notification.Area.
    /// </summary>
    public enum Area
    {
        /// <summary>
        /// No specification was made
        /// </summary>
        [Description("Keine Angabe")] NotSpecified,

        /// <summary>
        /// An appointment was made with a job reference
        /// </summary>
        [Description("Termin mit Auftragsbezug")] AppointmentWithJobRelation,

        /// <summary>
        /// A job area
        /// </summary>
        [Description("Auftrag")] Job
    }
}
