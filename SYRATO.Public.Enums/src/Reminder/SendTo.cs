using System.ComponentModel;

namespace SYRATO.Public.Enums.Reminder
{
    /// <summary>
    /// FixedSms is set to 7 so that it keeps the same value as Notification.SendTo.FixedSms. Value
    /// 6 is left unused because it belongs to DamageBroker there.
    /// </summary>
    public enum SendTo
    {
        /// <summary>
        /// No specification was made
        /// </summary>
        [Description("Keine Angabe")] NotSpecified,

        /// <summary>
        /// Fixed mail address.
        /// </summary>
        [Description("Fixe Mailadresse")] FixedMail,

        /// <summary>
        /// Responsible person of the job.
        /// </summary>
        [Description("Auftragsverantwortlicher")] JobResponsibleEmployee,

        /// <summary>
        /// Responsible person of the appointment.
        /// </summary>
        [Description("Terminverantwortlicher")] AppointmentResponsibleEmployee,

        /// <summary>
        /// Customer Owner
        /// </summary>
        [Description("Halter/Fahrer")] DriverOwner,

        /// <summary>
        /// Client
        /// </summary>
        [Description("Kunde")] Client,

        /// <summary>
        /// Fixed Sms number destination.
        /// </summary>
        [Description("Fixe SMS Nummer")] FixedSms = 7
    }
}
