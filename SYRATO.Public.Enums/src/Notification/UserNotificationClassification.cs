/*
 * Severity levels 1 to 3 run from Info to Error; zero, the default, is Unknown.
 */
namespace SYRATO.Public.Enums.Notification
{
    public enum UserNotificationClassification
    {
        Unknown = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }
}
