using System;
using System.ComponentModel;

namespace SYRATO.Public.Enums.Notification
{
    /// <summary>
    /// This is a flags enum, so Email | Sms (3) means that both channels are used. Zero means
    /// nothing is sent, so it must not be tested with HasFlag.
    /// </summary>
    [Flags]
    public enum ShippingMethod
    {
        /// <summary>
        /// Kein Versand
        /// </summary>
        [Description("Keine Angabe")] NotSpecified = 0,

        /// <summary>
        /// E-Mail
        /// </summary>
        [Description("Mail")] Email = 1,

        /// <summary>
        /// Sms
        /// </summary>
        [Description("SMS")] Sms = 2
    }
}
