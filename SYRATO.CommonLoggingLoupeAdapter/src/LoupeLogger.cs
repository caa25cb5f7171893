using System;
using Common.Logging;
using Common.Logging.Factory;
using Common.Logging.Simple;
using LogManager = Gibraltar.Agent.Log;

namespace SYRATO.CommonLoggingLoupeAdapter
{
    /// <summary>
    /// Implementation of <see cref="ILog"/> interface that writes log messages to the Gibraltar Loupe agent.
    /// </summary>
    public class LoupeLogger : AbstractLogger
    {

        // constants
        private const string LOG_SYSTEM = "Common.Logging";

        public LoupeLogger(string name, LogLevel currentLevel)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Name may not be null or empty");

            Name = name;
            CurrentLevel = currentLevel;
            // This mirrors the factory default. The factory overwrites it right after
            // construction.
            SkipFrames = 2;
        }

        public LogLevel CurrentLevel { get; set; }
        public string Name { get; set; }

        public override bool IsDebugEnabled
        {
            get { return LevelIsEnabled(LogLevel.Debug); }
        }

        public override bool IsErrorEnabled
        {
            get { return LevelIsEnabled(LogLevel.Error); }
        }

        /// <summary>
        /// Number of frames to move upward to extract class/method/linenumber. 
        /// </summary>
        /// <value>The skip frames.</value>
        public int SkipFrames { get; set; }

        public override bool IsFatalEnabled
        {
            get { return LevelIsEnabled(LogLevel.Fatal); }
        }

        public override bool IsInfoEnabled
        {
            get { return LevelIsEnabled(LogLevel.Info); }
        }

        public override bool IsTraceEnabled
        {
            get { return LevelIsEnabled(LogLevel.Trace); }
        }

        public override bool IsWarnEnabled
        {
            get { return LevelIsEnabled(LogLevel.Warn); }
        }

        /// <summary>
        /// Performs the actual logging.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="message">The message to log, could be a message object or message format</param>
        /// <param name="exception">The exception to log.</param>
        protected override void WriteInternal(LogLevel level, object message, Exception exception)
        {
            // Trace and Debug both map to Verbose, so the agent cannot tell them apart.
            switch (level)
            {
                // All is written with severity None and skips the enabled check, so it reaches the
                // agent at any CurrentLevel.
                case LogLevel.All:
                    LogManager.Write(Gibraltar.Agent.LogMessageSeverity.None, LOG_SYSTEM, SkipFrames, exception, Gibraltar.Agent.LogWriteMode.Queued, null, Name, message == null ? null : message.ToString(), null, null);
                    break;
                case LogLevel.Trace:
                    if (IsTraceEnabled) LogManager.Write(Gibraltar.Agent.LogMessageSeverity.Verbose, LOG_SYSTEM, SkipFrames, exception, Gibraltar.Agent.LogWriteMode.Queued, null, Name, message == null ? null : message.ToString(), null, null);
                    break;
                case LogLevel.Debug:
                    if (IsDebugEnabled) LogManager.Write(Gibraltar.Agent.LogMessageSeverity.Verbose, LOG_SYSTEM, SkipFrames, exception, Gibraltar.Agent.LogWriteMode.Queued, null, Name, message == null ? null : message.ToString(), null, null);
                    break;
                case LogLevel.Error:
                    if (IsErrorEnabled) LogManager.Write(Gibraltar.Agent.LogMessageSeverity.Error, LOG_SYSTEM, SkipFrames, exception, Gibraltar.Agent.LogWriteMode.Queued, null, Name, message == null ? null : message.ToString(), null, null);
                    break;
                case LogLevel.Fatal:
                    // Only Fatal waits for the agent to commit the message, so it is not lost if
                    // the process dies next. Every other level is queued.
                    if (IsFatalEnabled) LogManager.Write(Gibraltar.Agent.LogMessageSeverity.Critical, LOG_SYSTEM, SkipFrames, exception, Gibraltar.Agent.LogWriteMode.WaitForCommit, null, Name, message == null ? null : message.ToString(), null, null);
                    break;
                case LogLevel.Info:
                    if (IsInfoEnabled) LogManager.Write(Gibraltar.Agent.LogMessageSeverity.Information, LOG_SYSTEM, SkipFrames, exception, Gibraltar.Agent.LogWriteMode.Queued, null, Name, message == null ? null : message.ToString(), null, null);
                    break;

                case LogLevel.Warn:
                    if (IsWarnEnabled) LogManager.Write(Gibraltar.Agent.LogMessageSeverity.Warning, LOG_SYSTEM, SkipFrames, exception, Gibraltar.Agent.LogWriteMode.Queued, null, Name, message == null ? null : message.ToString(), null, null);
                    break;
            }
        }

        /// <summary>
        /// Determines whether the specified level is enabled based on the current level.
        /// This method is used internally to determine if the Is{Level}Enabled properties
        /// should return true or false.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns>
        /// 	<c>true</c> if the specified level is enabled; otherwise, <c>false</c>.
        /// </returns>
        private bool LevelIsEnabled(LogLevel level)
        {
            // This relies on the LogLevel numeric order All < Trace < ... < Fatal < Off. With
            // CurrentLevel Warn, Warn, Error and Fatal pass and Info does not. With Off, every
            // real level is blocked.
            return (int) level >= (int) CurrentLevel;
        }
    }
}
