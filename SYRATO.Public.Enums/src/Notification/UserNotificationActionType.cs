/*
 * Actions on a user notification; the value 2 is unused and Unknown carries no Description.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Notification
{
    public enum UserNotificationActionType
    {
        Unknown = 0,
        [Description("Als gelesen markieren")] MarkAsRead = 1,
        [Description("Auftrag öffnen")] OpenJob = 3
    }
}
