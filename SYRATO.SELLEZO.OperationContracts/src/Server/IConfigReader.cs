using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface IConfigReader
    {
        string SellezoConnectionString { get; }

        string SmsGatewayApiBaseUrl { get; }

        string SmsGatewayApiFunctionKey { get; }

        Dictionary<string, string> GetAppSettings();

        Uri SellezoDownloadPortalAddress { get; }
    }
}
