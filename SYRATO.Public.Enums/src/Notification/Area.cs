using System.ComponentModel;

namespace SYRATO.Public.Enums.Notification
{
    /// <summary>
    /// Members have implicit values counting up from 0, so inserting an entry anywhere but at the
    /// end renumbers every later member. Reminder.Area shares the first three values.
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
        [Description("Auftrag")] Job,

        /// <summary>
        /// Customer Identity Area
        /// </summary>
        [Description("Online Registrierung")] CustomerIdentity,

        /// <summary>
        /// Plannings
        /// </summary>
        [Description("Planung")] Planning,

        /// <summary>
        /// Online contact
        /// </summary>
        [Description("Online Kontakt")] OnlineContact
    }
}
