using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// Web (JSON over https) access to the archived TSE data; parameters go in the query string.
    /// </summary>
    [ServiceContract]
    public interface ITseApi
    {
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        IEnumerable<TseProtocolEntryInfo> GetTseProtocolEntryInfos(int companyId, string cashTerminalSerialNumber, DateTime fromDate, DateTime toDate);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        IEnumerable<TseProtocolEntryInfoForExport> GetTseProtocolEntryInfoForExport(int companyId, string cashTerminalSerialNumber, DateTime fromDate, DateTime toDate);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PingResponse Ping();
    }

    public interface ITseClient
    {
        IReadOnlyList<TseArchiveProtocolDto> ArchiveTseData();
    }
}
