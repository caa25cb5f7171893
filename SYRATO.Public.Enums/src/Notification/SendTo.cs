using System.ComponentModel;

namespace SYRATO.Public.Enums.Notification
{
    /// <summary>
    /// The values are implicit and run from 0 to 7. DamageBroker takes 6, which is why
    /// Reminder.SendTo assigns FixedSms = 7 explicitly to keep the same number.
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
        /// Claim Broker
        /// </summary>
        [Description("Schadenvermittler")] DamageBroker,

        /// <summary>
        /// Fixed Sms number destination.
        /// </summary>
        [Description("Fixe SMS Nummer")] FixedSms
    }
}
