using System;
using System.IO;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// Streamed up- and download of the files of the server's file store.
    /// </summary>
    [ServiceContract]
    public interface IFileSvc
    {
        [OperationContract]
        Stream Download(Guid id);

        [OperationContract]
        Guid Upload(Stream stream);

        [OperationContract]
        FileInformationDto AddOrUpdateFileInformation(SimpleFileInformation fileInformationsParams);

        [OperationContract]
        PingResponse Ping();
    }
}
