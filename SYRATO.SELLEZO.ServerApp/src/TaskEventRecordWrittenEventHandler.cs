/*
 * Declares the handler signature for events raised when a task event record is written.
 */
namespace SYRATO.SELLEZO.ServerApp_
{
    public delegate void TaskEventRecordWrittenEventHandler(object sender, TaskEventRecordWrittenEventArgs args);
}
