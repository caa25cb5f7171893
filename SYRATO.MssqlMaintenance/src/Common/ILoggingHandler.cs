/*
 * Declares maintenance logging: writing an entry over a connection the caller supplies, reading
 * all entries, and shortening the log.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.MssqlMaintenance.Common
{
    public interface ILoggingHandler
    {
        void CreateLogEntry(SqlConnection connection, LogEntrySqlMaintenance logEntrySqlMaintenance);

        IEnumerable<LogEntrySqlMaintenance> GetAllLogEntries();

        void ShortenLog();
    }
}
