/*
 * Declares the handler signature for events that carry admin user usage information.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void AdminUserUsageInfoReceivedHandler(object sender, AdminUserUsageInfoEventArgs args);
}
