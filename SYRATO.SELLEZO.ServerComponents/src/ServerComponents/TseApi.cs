/*
 * Exposes TSE protocol entries for one company and cash terminal over a date range by turning each
 * call into a query for the injected query processor. Both query methods convert the range to UTC
 * first, and any exception is logged and returned to the caller as null. The export variant also
 * unpacks each entry's zipped TseData through Unzip, which reads the single-entry archives that
 * TseClient stores. Ping reports the host's entry assembly name and version with the current local
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;

namespace SYRATO.SELLEZO.ServerComponents_
{
    /// <summary>
    /// One instance serves all calls concurrently, so the class holds only readonly fields and
    /// keeps no per-call state.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TseApi : ITseApi
    {
        private readonly IQueryProcessor _queryProcessor;
        private readonly ILog _log = LogManager.GetLogger<TseApi>();

        public TseApi(IQueryProcessor queryProcessor)
        {
            _queryProcessor = queryProcessor;
        }

        public IEnumerable<TseProtocolEntryInfo> GetTseProtocolEntryInfos(int companyId,
            string cashTerminalSerialNumber, DateTime fromDate, DateTime toDate)
        {
            try
            {
                // ToUniversalTime treats Local and Unspecified values as local time and leaves Utc
                // values unchanged, so a caller at UTC+1 asking from local midnight queries from
                // 23:00 UTC of the previous day.
                return (_queryProcessor.Process(new GetTseProtocolEntryInfosByDateQuery(companyId,
                    cashTerminalSerialNumber, fromDate.ToUniversalTime(), toDate.ToUniversalTime())));
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                // Failures reach the client as a null result rather than a service fault, so
                // callers must tell null apart from an empty list.
                return null;
            }
        }

        public IEnumerable<TseProtocolEntryInfoForExport> GetTseProtocolEntryInfoForExport(int companyId,
            string cashTerminalSerialNumber, DateTime fromDate, DateTime toDate)
        {
            try
            {
                // ToList forces the query and every Unzip call to run inside this try block, so a
                // bad archive is logged here instead of failing later during serialization.
                return (_queryProcessor.Process(new GetTseProtocolEntryInfosForExportByDateQuery(companyId,
                        cashTerminalSerialNumber, fromDate.ToUniversalTime(), toDate.ToUniversalTime())))
                    .Select(x => new TseProtocolEntryInfoForExport
                    {
                        CompanyId = x.CompanyId,
                        CreateDate = x.CreateDate,
                        CashTerminalSerialNumber = x.CashTerminalSerialNumber,
                        Date = x.Date,
                        TseData = Unzip(x.TseData)
                    }).ToList();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                return null;
            }
        }

        public PingResponse Ping()
        {
            // GetEntryAssembly can return null, and the null-conditional operators then leave both
            // name and version null.
            var name = Assembly.GetEntryAssembly()?.GetName();
            var serviceName = name?.Name;
            var version = name?.Version.ToString();

            return new PingResponse
            {
                ServiceMainAssembly = serviceName,
                Timestamp = DateTime.Now,
                Version = version
            };
        }

        /// <summary>
        /// Returns the bytes of the archive's first entry, or null when it has no entries; a buffer
        /// that is not a zip archive makes the ZipArchive constructor throw, which the export
        /// method catches.
        /// </summary>
        public static byte[] Unzip(byte[] zippedBuffer)
        {
            using (var zippedStream = new MemoryStream(zippedBuffer))
            {
                using (var archive = new ZipArchive(zippedStream))
                {
                    // Archives written by ArchiveTseData hold exactly one entry, so any further
                    // entries are ignored.
                    var entry = archive.Entries.FirstOrDefault();
                    if (entry != null)
                    {
                        using (var unzippedEntryStream = entry.Open())
                        {
                            using (var ms = new MemoryStream())
                            {
                                unzippedEntryStream.CopyTo(ms);
                                var unzippedArray = ms.ToArray();

                                return unzippedArray;
                            }
                        }
                    }

                    return null;
                }
            }
        }
    }
}
