/*
 * Times Entity Framework 6 commands and logs the slow or failed ones. Each Executing hook stores a
 * start time in a static dictionary keyed by the command object. The matching Executed hook
 * removes it, computes the elapsed time and warns when that exceeds three seconds or the command
 * threw. Because the dictionary is static, every interceptor instance shares the same timings.
 */
namespace SYRATO.SELLEZO.SharedComponents_
{
    using System;
    using System.Collections.Concurrent;
    using System.Data.Common;
    using System.Data.Entity.Infrastructure.Interception;
    using System.Text;
    using Common.Logging;

    public class EfPerformanceLogInterceptor : IDbCommandInterceptor
    {
        private static readonly ILog _logger = LogManager.GetLogger<EfPerformanceLogInterceptor>();
        /// <summary>
        /// DbCommand keeps reference equality, so the Executed hook must receive the same command
        /// instance the Executing hook stored.
        /// </summary>
        private static readonly ConcurrentDictionary<DbCommand, DateTime> MStartTime = new ConcurrentDictionary<DbCommand, DateTime>();

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Log(command, interceptionContext);
        }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            Log(command, interceptionContext);
        }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            Log(command, interceptionContext);
        }

        private static void Log<T>(DbCommand command, DbCommandInterceptionContext<T> interceptionContext)
        {
            // When no start was recorded, startTime stays default and the duration becomes zero,
            // so only a failure gets logged.
            MStartTime.TryRemove(command, out var startTime);

            var duration = startTime != default(DateTime)
                ? DateTime.Now - startTime
                : TimeSpan.Zero;

            // Strictly greater: a call of exactly 3000 ms is not logged, one of 3001 ms is; the
            // lambda builds the message only when warnings are enabled.
            if (duration > TimeSpan.FromMilliseconds(3000) || interceptionContext.Exception != null)
            {
                _logger.Warn(m => m("{0}", Message(command, interceptionContext, duration)));
            }
        }

        private static string Message<T>(DbCommand command, DbCommandInterceptionContext<T> interceptionContext, TimeSpan duration)
        {
            var loggerMessage = new StringBuilder();
            foreach (DbParameter loggerParameter in command.Parameters)
            {
                loggerMessage.AppendLine(loggerParameter.ParameterName + " " + loggerParameter.DbType + " = " + loggerParameter.Value);
            }

            // Parameters come first, one line each as "name DbType = value", then the SQL text; a
            // 3.4567-second call is shown as 3.457 sec.
            return interceptionContext.Exception != null
                ? $"EF Database call failed after {duration.TotalSeconds:N3} sec. \r\nCommand:\r\n{loggerMessage + command.CommandText}\r\nError:{interceptionContext.Exception} "
                : $"Database call took {duration.TotalSeconds:N3} sec. \r\nCommand:\r\n{loggerMessage + command.CommandText}";
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            OnStart(command);
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            OnStart(command);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            OnStart(command);
        }

        private static void OnStart(DbCommand command)
        {
            // TryAdd leaves an existing entry alone, so if the same command is already being
            // timed, the earlier start time wins.
            MStartTime.TryAdd(command, DateTime.Now);
        }
    }
}
