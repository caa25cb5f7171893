// Stand-in for the Loupe agent (Gibraltar.Agent), written from the calls in SELLEZO; not the vendor's code.

namespace Gibraltar.Agent
{
    /// <summary>
    /// How a log session ended.
    /// </summary>
    public enum SessionStatus
    {
        Unknown,
        Running,
        Normal,
        Abnormal,
        Crashed
    }

    /// <summary>
    /// Severity of a log message, from the most to the least severe.
    /// </summary>
    public enum LogMessageSeverity
    {
        None,
        Critical,
        Error,
        Warning,
        Information,
        Verbose
    }

    /// <summary>
    /// Queued returns at once; WaitForCommit returns when the message is in the session file.
    /// </summary>
    public enum LogWriteMode
    {
        Queued,
        WaitForCommit
    }
}
